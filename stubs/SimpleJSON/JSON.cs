// Stand-in for SimpleJSON: JSON.Parse gives a node tree read by key, index and Value; the parsing
// is Newtonsoft.Json's.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
            return JSONNode.Wrap(JToken.ReadFrom(reader));
        }
    }

    public class JSONNode
    {
        internal JToken token;

        internal static JSONNode Wrap(JToken token) => token is JArray ? new JSONArray { token = token } : new JSONNode { token = token };

        /// <summary>
        /// A missing key gives a node with no token whose Value is empty; unlike SimpleJSON's lazy
        /// node, it does not compare equal to null.
        /// </summary>
        public JSONNode this[string aKey] => Wrap((token as JObject)?[aKey]);
        public JSONNode this[int aIndex] => Wrap(token is JArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null);
        public string Value => token is JValue v && v.Value != null
            ? v.Value is bool b ? (b ? "true" : "false") : Convert.ToString(v.Value, CultureInfo.InvariantCulture) : "";
        public int Count => token is JContainer c ? c.Count : 0;
        public JSONArray AsArray => this as JSONArray ?? (token == null ? new JSONArray() : null);
    }

    public class JSONArray : JSONNode { }
}
