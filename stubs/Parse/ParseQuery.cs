// Stand-in for the Parse SDK's ParseQuery<T>: an immutable query over one class of the store on this
// machine (ParseStore). Filters, descending order and limit are answered for real, through completed
// tasks; as on the server, a query without Limit returns at most 100 objects, and a missing key
// counts as not equal to any value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>
    /// Answers queries in memory from ParseStore instead of the Parse server: each Where call
    /// returns a copy holding one more predicate and leaves the original unchanged. FindAsync
    /// filters fresh copies of the class's objects, sorts them by the descending key and takes the
    /// limit, while CountAsync only filters. Both return tasks that are already complete, whereas
    /// the real SDK's tasks wait on a network request.
    /// </summary>
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        List<Func<ParseObject, bool>> filters = new List<Func<ParseObject, bool>>();
        string orderKey;
        int limit = 100;

        internal ParseQuery(string className)
        {
            this.className = className;
        }

        ParseQuery<T> Copy(Action<ParseQuery<T>> change)
        {
            ParseQuery<T> query = (ParseQuery<T>)MemberwiseClone();
            query.filters = new List<Func<ParseObject, bool>>(filters);
            change(query);
            return query;
        }

        ParseQuery<T> Where(Func<ParseObject, bool> filter)
        {
            return Copy(q => q.filters.Add(filter));
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            return Where(o => Compare(o.Lookup(key), value) == 0);
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            return Where(o => Compare(o.Lookup(key), value) != 0);
        }

        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            List<TIn> list = new List<TIn>(values);
            return Where(o => list.Any(v => Compare(o.Lookup(key), v) == 0));
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value)
        {
            return Where(o => o.Lookup(key) != null && Compare(o.Lookup(key), value) > 0);
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            return Copy(q => q.orderKey = key);
        }

        public ParseQuery<T> Limit(int count)
        {
            return Copy(q => q.limit = count);
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            return ParseStore.Run(() =>
            {
                IEnumerable<ParseObject> found = Matches();
                if (orderKey != null)
                {
                    found = found.OrderByDescending(o => o.Lookup(orderKey), Comparer.Instance);
                }
                return (IEnumerable<T>)found.Take(limit).Cast<T>().ToList();
            });
        }

        public Task<int> CountAsync()
        {
            return ParseStore.Run(() => Matches().Count());
        }

        IEnumerable<ParseObject> Matches()
        {
            return ParseStore.All(className).Where(o => filters.All(f => f(o))).ToList();
        }

        /// <summary>Orders two values as the server does: numbers by value, a missing value first.</summary>
        static int Compare(object a, object b)
        {
            a = ParseStore.Encode(a);
            b = ParseStore.Encode(b);
            if (a == null || b == null)
            {
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }
            if ((a is long || a is double) && (b is long || b is double))
            {
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            }
            if (a is string && b is string)
            {
                return string.CompareOrdinal((string)a, (string)b);
            }
            if (a is IComparable && a.GetType() == b.GetType())
            {
                return ((IComparable)a).CompareTo(b);
            }
            return Equals(a, b) ? 0 : 1;
        }

        class Comparer : IComparer<object>
        {
            public static readonly Comparer Instance = new Comparer();

            public int Compare(object a, object b)
            {
                return ParseQuery<T>.Compare(a, b);
            }
        }
    }
}
