/*
 * Thin Newtonsoft.Json helpers. Deserialize returns default(T) when the JSON yields null.
 */
using Newtonsoft.Json;

namespace Ixvovik.Android.HelperClasses;

internal static class SerializationHelper
{
    internal static string Serialize(object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    internal static T? Deserialize<T>(string @object)
    {
        if (JsonConvert.DeserializeObject(@object, typeof(T)) is T response)
        {
            return response;
        }
        return default(T);
    }
}
