/*
 * Flattens any object into one flat map from JSON path to string value. A value that is not a
 * JToken is first serialized to a JObject. Containers recurse into their children and merge the
 * maps they return. Each leaf becomes one entry keyed by its path, with dates written in
 * round-trip "o" format and all other values in invariant culture.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RenleDex.Standard.HelperClasses
{
    public static class APIHelper
    {
        public static Dictionary<string, string> ToKeyValue(this object metaToken)
        {
            if (metaToken == null)
            {
                return null;
            }
            JToken token = metaToken as JToken;
            if (token == null)
            {
                // A plain object is serialized once and goes back through the same method, so the
                // rest of the method only ever handles JTokens.
                return ToKeyValue(JObject.FromObject(metaToken));
            }
            if (token.HasValues)
            {
                var contentData = new Dictionary<string, string>();
                foreach (var child in token.Children().ToList())
                {
                    var childContent = ToKeyValue(child);
                    if (childContent != null)
                    {
                        // ToDictionary would throw on a repeated key, but each node in one tree
                        // has its own path. For example, {"a":{"b":1},"c":[true]} gives "a.b" →
                        // "1" and "c[0]" → "True".
                        contentData = contentData.Concat(childContent)
                            .ToDictionary(k => k.Key, v => v.Value);
                    }
                }

                return contentData;
            }

            var jValue = token as JValue;
            // A JSON null has no Value, and an empty object or array has no values and is not a
            // JValue, so both return null and the parent loop skips them.
            if (jValue?.Value == null)
            {
                return null;
            }

            var value = jValue?.Type == JTokenType.Date ?
                jValue?.ToString("o", CultureInfo.InvariantCulture) :
                jValue?.ToString(CultureInfo.InvariantCulture);

            return new Dictionary<string, string> { { token.Path, value } };
        }
    }
}
