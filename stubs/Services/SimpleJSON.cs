// Replacement for the SimpleJSON library (no registry serves it), with the members the game calls:
// JSONNode, JSONArray, JSONClass and string values. Parsing hands on to System.Text.Json. A missing
// key reads as a node whose Value is "" and AsInt 0 and that converts to a null string;
// Parse("") gives null; ToString() writes JSON that Parse reads back.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode : IEnumerable<JSONNode>
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public virtual JSONNode this[string key]
        {
            get { return new JSONNode(); }
            // A key set on a node that stands for a missing key is lost, so node["a"]["b"] = "x"
            // with no "a" leaves the parent unchanged, unlike SimpleJSON, whose lazy node adds
            // {"a":{"b":"x"}} to its parent.
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONNode(); }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public int AsInt
        {
            get
            {
                int i;
                return int.TryParse(Value, out i) ? i : 0;
            }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual IEnumerator<JSONNode> GetEnumerator()
        {
            return Enumerable.Empty<JSONNode>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator string(JSONNode node)
        {
            return node is JSONData ? node.Value : null;
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static JSONNode Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;
            using (JsonDocument doc = JsonDocument.Parse(json))
                return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass c = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                        c[p.Name] = From(p.Value);
                    return c;
                case JsonValueKind.Array:
                    JSONArray a = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                        a.Add(From(item));
                    return a;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                default:
                    return new JSONData(e.GetRawText());
            }
        }

        public override string ToString()
        {
            return "null";
        }
    }

    public class JSONData : JSONNode
    {
        string data;

        public JSONData(string data)
        {
            this.data = data;
        }

        public override string Value
        {
            get { return data; }
            set { data = value; }
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(data, Options);
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONNode(); }
        }

        public override int Count
        {
            get { return list.Count; }
        }

        public void Add(JSONNode item)
        {
            list.Add(item);
        }

        public override IEnumerator<JSONNode> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public override string ToString()
        {
            return "[" + string.Join(",", list.Select(n => n.ToString())) + "]";
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return dict.TryGetValue(key, out node) ? node : new JSONNode();
            }
            set { dict[key] = value; }
        }

        public override int Count
        {
            get { return dict.Count; }
        }

        public override IEnumerator<JSONNode> GetEnumerator()
        {
            return dict.Values.GetEnumerator();
        }

        public override string ToString()
        {
            return "{" + string.Join(",", dict.Select(p => JsonSerializer.Serialize(p.Key, Options) + ":" + p.Value.ToString())) + "}";
        }
    }
}
