// Stand-in for fastJSON, which no registry here serves: ToJSON and Parse, handed on to
// System.Text.Json. Parse gives objects as Dictionary<string, object>, arrays as List<object>,
// whole numbers as Int64 and others as Double.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace fastJSON
{
    public class JSON
    {
        public static readonly JSON Instance = new JSON();

        public string ToJSON(object obj)
        {
            return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType());
        }

        public object Parse(string json)
        {
            using (var doc = JsonDocument.Parse(json))
                return ToValue(doc.RootElement);
        }

        private static object ToValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => ToValue(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(ToValue).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
