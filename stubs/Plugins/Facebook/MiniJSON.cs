// Stands in for the Facebook SDK's MiniJSON: Deserialize hands on to Newtonsoft.Json, giving objects as
// Dictionary<string, object>, arrays as List<object> and whole numbers as long.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) => Plain(JToken.Parse(json));

        static object Plain(JToken token) => token switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
            JArray a => a.Select(Plain).ToList(),
            _ => ((JValue)token).Value,
        };
    }
}
