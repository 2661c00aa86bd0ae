/*
 * Turns a JSON string into an object of the requested type with Json.NET.
 */
using Newtonsoft.Json;

namespace common
{
    public class ToolsJson
    {
        public static T DeserializeJsonToObj<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
