// Stand-in for the Parse SDK's ParseObject: a class name, an object id and key/value data, saved to
// and deleted from the store on this machine (ParseStore) through completed tasks. Get<T> converts
// stored values as the SDK does (numbers between numeric types, any list as List<object>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ParseObject(string className)
        {
            ClassName = className;
        }

        internal string ClassName { get; private set; }
        public string ObjectId { get; internal set; }
        internal DateTime? CreatedAt { get; set; }
        internal DateTime? UpdatedAt { get; set; }

        internal Dictionary<string, object> Values { get { return values; } }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>The value under key converted to T; a missing key throws KeyNotFoundException.</summary>
        public T Get<T>(string key)
        {
            object value = values[key];
            if (value == null || value is T)
            {
                return (T)value;
            }
            Type type = typeof(T);
            if (type.IsPrimitive && value.GetType().IsPrimitive)
            {
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            IList list = value as IList;
            if (list != null && type.IsAssignableFrom(typeof(List<object>)))
            {
                return (T)(object)new List<object>(list.Cast<object>());
            }
            throw new InvalidCastException("Unable to cast the value of \"" + key + "\" to " + type.Name + ".");
        }

        /// <summary>An object that refers to a saved one by id, without its data.</summary>
        public static ParseObject CreateWithoutData(string className, string objectId)
        {
            ParseObject obj = new ParseObject(className);
            obj.ObjectId = objectId;
            return obj;
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }

        public Task SaveAsync()
        {
            return ParseStore.Run(() => ParseStore.Save(this));
        }

        public Task DeleteAsync()
        {
            return ParseStore.Run(() => ParseStore.Delete(this));
        }

        /// <summary>What a query compares for key: the object's built-in fields or a value (null when missing).</summary>
        internal object Lookup(string key)
        {
            switch (key)
            {
                case "objectId": return ObjectId;
                case "createdAt": return CreatedAt;
                case "updatedAt": return UpdatedAt;
            }
            object value;
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
