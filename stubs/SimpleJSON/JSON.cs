// Stand-in for the SimpleJSON parser, built on Newtonsoft's JToken: parse text, index by position or key, read values with defaults.
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Null for blank text; a malformed object or array throws.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            // As SimpleJSON does, text that is no object, array or quoted string (a plain-text reply) reads as one value.
            string text = aJSON.Trim();
            if ("{[\"".IndexOf(text[0]) < 0) return new JSONNode(new JValue(text));
            using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
            {
                return new JSONNode(JToken.ReadFrom(reader));
            }
        }
    }

    public class JSONNode
    {
        readonly JToken mToken;

        internal JSONNode(JToken pToken) { mToken = pToken; }

        bool isMissing { get { return mToken == null || mToken.Type == JTokenType.Null; } }

        // As in SimpleJSON, a missing entry reads as an empty node rather than null.
        public JSONNode this[int aIndex]
        {
            get
            {
                JToken item = null;
                if (mToken is JArray array && aIndex >= 0 && aIndex < array.Count) item = array[aIndex];
                if (mToken is JObject obj && aIndex >= 0 && aIndex < obj.Count) item = obj.Properties().ElementAt(aIndex).Value;
                return new JSONNode(item);
            }
        }

        public JSONNode this[string aKey]
        {
            get { return new JSONNode(mToken is JObject obj ? obj[aKey] : null); }
        }

        /// <summary>The text of a string, number or boolean; empty for anything else.</summary>
        public string Value
        {
            get
            {
                if (mToken is JValue v && v.Value is bool b) return b ? "true" : "false";
                if (mToken is JValue w && w.Value != null) return System.Convert.ToString(w.Value, CultureInfo.InvariantCulture);
                return "";
            }
        }

        public string GetString(string aKey, string aDefault = "")
        {
            JSONNode node = this[aKey];
            return node.isMissing ? aDefault : node.Value;
        }

        public int GetInt(string aKey, int aDefault = 0)
        {
            double value;
            return tryNumber(aKey, out value) ? (int)value : aDefault;
        }

        public float GetFloat(string aKey, float aDefault = 0f)
        {
            double value;
            return tryNumber(aKey, out value) ? (float)value : aDefault;
        }

        bool tryNumber(string aKey, out double pValue)
        {
            JSONNode node = this[aKey];
            pValue = 0;
            return !node.isMissing && double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pValue);
        }
    }
}
