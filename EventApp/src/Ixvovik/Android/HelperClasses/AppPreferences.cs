/*
 * Stores and reads string and boolean values in one private SharedPreferences file on the
 * application context, named by a fixed constant. Each call opens the file again, so callers need
 * no instance and no setup order.
 */
using Android.Content;

namespace Ixvovik.Android.HelperClasses;

internal readonly struct AppPreferences
{
    const string PREFERENCE_ACCESS_KEY = "IXVOVIK_ANDROID";

    internal static void Set(string key, string value)
    {
        ISharedPreferencesEditor editor = global::Android.App.Application.Context.GetSharedPreferences(PREFERENCE_ACCESS_KEY, FileCreationMode.Private).Edit();
        editor.PutString(key, value);
        // Commit writes synchronously, so a read made right after Set sees the new value.
        editor.Commit();
    }

    internal static string GetString(string key, string defaultValue = "")
    {
        // A missing key yields defaultValue, which is an empty string unless the caller passes
        // one.
        return global::Android.App.Application.Context.GetSharedPreferences(PREFERENCE_ACCESS_KEY, FileCreationMode.Private).GetString(key, defaultValue);
    }

    internal static bool GetBool(string key, bool defaultValue = false)
    {
        return global::Android.App.Application.Context.GetSharedPreferences(PREFERENCE_ACCESS_KEY, FileCreationMode.Private).GetBoolean(key, defaultValue);
    }

    internal static void Set(string key, bool value)
    {
        ISharedPreferencesEditor editor = global::Android.App.Application.Context.GetSharedPreferences(PREFERENCE_ACCESS_KEY, FileCreationMode.Private).Edit();
        editor.PutBoolean(key, value);
        editor.Commit();
    }
}
