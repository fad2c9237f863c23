/*
 * Extension methods that turn any object into JSON text and back with Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;

namespace Common
{
    public static class JsonHelper
    {
        public static string ToJson(this object o)
        {
            if (o == null)
            {
                return null;
            }
            return JsonConvert.SerializeObject(o);
        }

        public static T FromJson<T>(this string input)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(input);
            }
            catch (Exception)
            {
                // Any parse error yields default(T), so a failure looks the same as input holding
                // null or zero.
                return default;
            }
        }
    }
}
