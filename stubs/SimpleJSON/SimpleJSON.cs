// Replacement for the SimpleJSON plug-in, handing the parsing on to System.Text.Json. A missing key gives an empty node.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        protected JsonElement element;

        public static JSONNode Parse(string text)
        {
            return Wrap(JsonDocument.Parse(text).RootElement);
        }

        protected static JSONNode Wrap(JsonElement e)
        {
            return e.ValueKind == JsonValueKind.Array ? new JSONArray { element = e } : new JSONNode { element = e };
        }

        public JSONNode this[string key]
        {
            get { return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out var v) ? Wrap(v) : new JSONNode(); }
        }

        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number: case JsonValueKind.True: case JsonValueKind.False: return element.GetRawText();
                    default: return "";
                }
            }
        }

        public int AsInt
        {
            get { return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? (int)d : 0; }
        }

        public bool AsBool
        {
            get { return Value == "true"; }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }
    }

    /// <summary>
    /// Only enumeration is given here; SimpleJSON's JSONArray also has Count and an integer
    /// indexer.
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        public IEnumerator<JSONNode> GetEnumerator()
        {
            foreach (var e in element.EnumerateArray()) yield return Wrap(e);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
