// Stand-in for the SimpleJSON library (JSON, JSONNode, JSONClass, JSONArray): parses and writes JSON
// for real, through System.Text.Json. A missing key or index reads as a node that equals null (its
// Value is "", its numbers 0, its string conversion null) and can be indexed further; writing through
// it creates the path (a string key makes an object, an int index an array). Numbers use the
// invariant culture.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Entry point of the library: reads JSON text into nodes.
    /// </summary>
    public static class JSON
    {
        static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        /// <summary>
        /// Parses JSON text; empty or malformed text gives null.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(aJSON, Options))
                {
                    return Read(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static JSONNode Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Read(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(Read(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString(), false);
                case JsonValueKind.True:
                    return new JSONData("true", true);
                case JsonValueKind.False:
                    return new JSONData("false", true);
                case JsonValueKind.Null:
                    return new JSONData("null", true);
                default:
                    return new JSONData(e.GetRawText(), true);
            }
        }
    }

    /// <summary>
    /// A JSON value: an object, an array, a scalar, or a missing entry that equals null.
    /// </summary>
    public abstract class JSONNode
    {
        /// <summary>
        /// The child under a key; a missing one reads as a node equal to null, and writing
        /// through it creates it.
        /// </summary>
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey, 0); }
            set { }
        }

        /// <summary>
        /// The n-th child of an array or object; a missing one reads as a node equal to null.
        /// </summary>
        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this, null, aIndex); }
            set { }
        }

        /// <summary>
        /// The scalar's text; "" for objects, arrays and missing entries, "null" for a JSON null.
        /// </summary>
        public virtual string Value { get { return ""; } }

        /// <summary>
        /// Number of children; 0 for scalars and missing entries.
        /// </summary>
        public virtual int Count { get { return 0; } }

        /// <summary>
        /// The value as an int (invariant culture), 0 when it is not a number.
        /// </summary>
        public int AsInt
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0;
            }
        }

        /// <summary>
        /// The value as a float (invariant culture), 0 when it is not a number.
        /// </summary>
        public float AsFloat
        {
            get
            {
                float v;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
            }
        }

        /// <summary>
        /// The value as a bool ("true" and "True" read as true); setting it stores a JSON bool.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                bool v;
                return bool.TryParse(Value, out v) && v;
            }
            set { }
        }

        internal abstract void Write(Utf8JsonWriter writer);

        /// <summary>
        /// The node as JSON text, which JSON.Parse reads back.
        /// </summary>
        public override string ToString()
        {
            ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? new JSONData("null", true) : new JSONData(s, false);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        /// <summary>
        /// A missing entry equals null; otherwise nodes compare by reference.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            JSONLazyCreator lazy = a as JSONLazyCreator;
            if (b == null && (object)lazy != null) return lazy.Missing;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The child at a key (or at a position when aKey is null), or null when there is none.
        /// </summary>
        internal virtual JSONNode Child(string aKey, int aIndex)
        {
            return null;
        }

        internal void SetChild(string aKey, int aIndex, JSONNode value)
        {
            if (aKey != null) this[aKey] = value;
            else this[aIndex] = value;
        }
    }

    /// <summary>
    /// A JSON object; keys keep their order, and an int index addresses the n-th child.
    /// </summary>
    public class JSONClass : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> children = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode child;
                return children.TryGetValue(aKey, out child) ? child : new JSONLazyCreator(this, aKey, 0);
            }
            set { children[aKey] = value ?? new JSONData("null", true); }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < children.Count ? children.GetAt(aIndex).Value : new JSONLazyCreator(this, null, aIndex); }
            set
            {
                if (aIndex >= 0 && aIndex < children.Count)
                {
                    children.SetAt(aIndex, value ?? new JSONData("null", true));
                    return;
                }
                // Past the end: the keys up to the index are the positions, as text.
                for (int i = children.Count; i < aIndex; i++) children.TryAdd(i.ToString(CultureInfo.InvariantCulture), new JSONData("null", true));
                this[aIndex < 0 ? children.Count.ToString(CultureInfo.InvariantCulture) : aIndex.ToString(CultureInfo.InvariantCulture)] = value;
            }
        }

        public override int Count { get { return children.Count; } }

        internal override JSONNode Child(string aKey, int aIndex)
        {
            JSONNode child;
            if (aKey != null) return children.TryGetValue(aKey, out child) ? child : null;
            return aIndex >= 0 && aIndex < children.Count ? children.GetAt(aIndex).Value : null;
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> child in children)
            {
                writer.WritePropertyName(child.Key);
                child.Value.Write(writer);
            }
            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// A JSON array; writing at an index equal to Count appends, and past it pads with nulls.
    /// </summary>
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> children = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < children.Count ? children[aIndex] : new JSONLazyCreator(this, null, aIndex); }
            set
            {
                if (value == null) value = new JSONData("null", true);
                if (aIndex >= 0 && aIndex < children.Count)
                {
                    children[aIndex] = value;
                    return;
                }
                while (children.Count < aIndex) children.Add(new JSONData("null", true));
                children.Add(value);
            }
        }

        public override int Count { get { return children.Count; } }

        internal void Add(JSONNode value)
        {
            children.Add(value);
        }

        internal override JSONNode Child(string aKey, int aIndex)
        {
            return aKey == null && aIndex >= 0 && aIndex < children.Count ? children[aIndex] : null;
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode child in children) child.Write(writer);
            writer.WriteEndArray();
        }
    }

    /// <summary>
    /// A scalar: a string, or a number, bool or null kept as its JSON text.
    /// </summary>
    sealed class JSONData : JSONNode
    {
        string value;
        bool literal;

        internal JSONData(string value, bool literal)
        {
            this.value = value;
            this.literal = literal;
        }

        public override string Value { get { return value; } }

        public override bool AsBool
        {
            get { return base.AsBool; }
            set
            {
                this.value = value ? "true" : "false";
                literal = true;
            }
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            if (literal) writer.WriteRawValue(value);
            else writer.WriteStringValue(value);
        }
    }

    /// <summary>
    /// A missing entry under a parent: equals null until written through, which creates it (an
    /// object for a string key, an array for an int index) and the missing parents above it.
    /// </summary>
    sealed class JSONLazyCreator : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;
        readonly int index;
        JSONNode created;

        internal JSONLazyCreator(JSONNode parent, string key, int index)
        {
            this.parent = parent;
            this.key = key;
            this.index = index;
        }

        internal bool Missing { get { return created == null; } }

        public override string Value { get { return created != null ? created.Value : ""; } }

        public override int Count { get { return created != null ? created.Count : 0; } }

        public override JSONNode this[string aKey]
        {
            get { return created != null ? created[aKey] : new JSONLazyCreator(this, aKey, 0); }
            set { Container(new JSONClass())[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return created != null ? created[aIndex] : new JSONLazyCreator(this, null, aIndex); }
            set { Container(new JSONArray())[aIndex] = value; }
        }

        public override bool AsBool
        {
            get { return created != null && created.AsBool; }
            set
            {
                JSONData data = new JSONData("false", true);
                data.AsBool = value;
                ParentNode().SetChild(key, index, data);
                created = data;
            }
        }

        JSONNode ParentNode()
        {
            JSONLazyCreator lazyParent = parent as JSONLazyCreator;
            if ((object)lazyParent == null) return parent;
            return lazyParent.Container(key != null ? (JSONNode)new JSONClass() : new JSONArray());
        }

        /// <summary>
        /// The object or array now at this entry, putting fresh there when there is none.
        /// </summary>
        JSONNode Container(JSONNode fresh)
        {
            if (created != null) return created;
            JSONNode p = ParentNode();
            JSONNode existing = p.Child(key, index);
            if (existing is JSONClass || existing is JSONArray)
            {
                created = existing;
            }
            else
            {
                p.SetChild(key, index, fresh);
                created = fresh;
            }
            return created;
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            if (created != null) created.Write(writer);
            else writer.WriteNullValue();
        }
    }
}
