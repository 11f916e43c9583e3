// Replaces the SimpleJSON parser (not the parser itself): only the members that FileReader calls.
// The parsing is handed to Newtonsoft.Json; a missing key or index gives a None node whose
// numbers read 0 and whose Value is empty, as SimpleJSON's do.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        public JSONNodeType Tag
        {
            get
            {
                switch (token?.Type)
                {
                    case JTokenType.Object: return JSONNodeType.Object;
                    case JTokenType.Array: return JSONNodeType.Array;
                    case JTokenType.String: return JSONNodeType.String;
                    case JTokenType.Integer: case JTokenType.Float: return JSONNodeType.Number;
                    case JTokenType.Boolean: return JSONNodeType.Boolean;
                    case JTokenType.Null: return JSONNodeType.NullValue;
                    default: return JSONNodeType.None;
                }
            }
        }

        public JSONNode this[string key] => new JSONNode((token as JObject)?[key]);
        public JSONNode this[int index] => new JSONNode(token is JArray a && index >= 0 && index < a.Count ? a[index] : null);
        public int Count => token is JContainer c ? c.Count : 0;
        public string Value => token is JValue v && v.Value != null ? System.Convert.ToString(v.Value, CultureInfo.InvariantCulture) : "";
        public double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        public float AsFloat => (float)AsDouble;
        public int AsInt => (int)AsDouble;
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JToken.Parse(aJSON));
    }
}
