// Stand-in for the Parse server behind the Parse SDK: the saved ParseObjects, kept in memory on this
// machine. There is one store per Application.persistentDataPath (a new data folder starts an empty
// store). Values are kept as the server hands them back: whole numbers as long, other numbers as
// double, lists as List<object>, maps as Dictionary<string, object>; files are written to disk
// when their object is saved (see ParseFile).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    internal static class ParseStore
    {
        class Row
        {
            public readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public DateTime createdAt;
            public DateTime updatedAt;
        }

        static readonly object gate = new object();
        static string folder;
        static Dictionary<string, Dictionary<string, Row>> classes;

        /// <summary>The rows of a class; the caller holds the lock.</summary>
        static Dictionary<string, Row> Rows(string className)
        {
            if (classes == null || folder != Application.persistentDataPath)
            {
                classes = new Dictionary<string, Dictionary<string, Row>>();
                folder = Application.persistentDataPath;
            }
            Dictionary<string, Row> rows;
            if (!classes.TryGetValue(className, out rows))
            {
                rows = new Dictionary<string, Row>();
                classes[className] = rows;
            }
            return rows;
        }

        /// <summary>Writes the object's values into its row (a new row with a new id when it has none).</summary>
        internal static void Save(ParseObject obj)
        {
            lock (gate)
            {
                Dictionary<string, Row> rows = Rows(obj.ClassName);
                Row row;
                if (obj.ObjectId == null)
                {
                    row = new Row { createdAt = DateTime.UtcNow };
                    obj.ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
                    rows[obj.ObjectId] = row;
                }
                else if (!rows.TryGetValue(obj.ObjectId, out row))
                {
                    throw new ParseException("Object not found.");
                }
                foreach (KeyValuePair<string, object> pair in obj.Values)
                {
                    row.values[pair.Key] = Encode(pair.Value);
                }
                row.updatedAt = DateTime.UtcNow;
                obj.CreatedAt = row.createdAt;
                obj.UpdatedAt = row.updatedAt;
            }
        }

        internal static void Delete(ParseObject obj)
        {
            lock (gate)
            {
                if (obj.ObjectId == null || !Rows(obj.ClassName).Remove(obj.ObjectId))
                {
                    throw new ParseException("Object not found.");
                }
            }
        }

        /// <summary>A fresh copy of every saved object of the class, as a query hands them out.</summary>
        internal static List<ParseObject> All(string className)
        {
            List<ParseObject> result = new List<ParseObject>();
            lock (gate)
            {
                foreach (KeyValuePair<string, Row> pair in Rows(className))
                {
                    ParseObject obj = new ParseObject(className);
                    obj.ObjectId = pair.Key;
                    obj.CreatedAt = pair.Value.createdAt;
                    obj.UpdatedAt = pair.Value.updatedAt;
                    foreach (KeyValuePair<string, object> value in pair.Value.values)
                    {
                        obj[value.Key] = Encode(value.Value);
                    }
                    result.Add(obj);
                }
            }
            return result;
        }

        /// <summary>A value in the server's own form (a copy of lists and maps); unsaved files are saved.</summary>
        internal static object Encode(object value)
        {
            if (value == null || value is string || value is bool || value is DateTime)
            {
                return value;
            }
            ParseFile file = value as ParseFile;
            if (file != null)
            {
                file.Store();
                return file;
            }
            IDictionary map = value as IDictionary;
            if (map != null)
            {
                Dictionary<string, object> copy = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in map)
                {
                    copy[entry.Key.ToString()] = Encode(entry.Value);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                List<object> copy = new List<object>();
                foreach (object item in list)
                {
                    copy.Add(Encode(item));
                }
                return copy;
            }
            if (value is float || value is double || value is decimal)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            if (value is IConvertible && value.GetType().IsPrimitive)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>A completed task for work done at once: faulted with the ParseException it threw.</summary>
        internal static Task Run(Action work)
        {
            try
            {
                work();
                return Task.CompletedTask;
            }
            catch (ParseException e)
            {
                return Task.FromException(e);
            }
        }

        internal static Task<T> Run<T>(Func<T> work)
        {
            try
            {
                return Task.FromResult(work());
            }
            catch (ParseException e)
            {
                return Task.FromException<T>(e);
            }
        }
    }
}
