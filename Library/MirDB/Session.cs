using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MirDB
{
    /// <summary>A row of a collection; Index is its key.</summary>
    public abstract class DBObject
    {
        public int Index { get; set; }
    }

    public sealed class DBCollection<T> where T : DBObject, new()
    {
        public List<T> Binding { get; set; } = new List<T>();

        /// <summary>Adds a row with the next free Index.</summary>
        public T CreateNewObject()
        {
            T ob = new T { Index = Binding.Count == 0 ? 1 : Binding.Max(x => x.Index) + 1 };
            Binding.Add(ob);
            return ob;
        }
    }

    /// <summary>
    /// A set of collections kept in one JSON file: an object with one array of rows per row type's name.
    /// </summary>
    public sealed class Session
    {
        public string FileName { get; }

        private readonly JObject _data;
        private readonly Dictionary<Type, object> _collections = new Dictionary<Type, object>();

        public Session(string fileName)
        {
            FileName = fileName;
            _data = File.Exists(fileName) ? JObject.Parse(File.ReadAllText(fileName)) : new JObject();
        }

        public DBCollection<T> GetCollection<T>() where T : DBObject, new()
        {
            if (_collections.TryGetValue(typeof(T), out object collection)) return (DBCollection<T>)collection;

            DBCollection<T> result = new DBCollection<T>();
            if (_data[typeof(T).Name] is JArray rows)
                result.Binding = rows.ToObject<List<T>>();

            _collections[typeof(T)] = result;
            return result;
        }

        /// <summary>Writes every collection taken from this session back to the file.</summary>
        public void Save(bool commit)
        {
            foreach (KeyValuePair<Type, object> pair in _collections)
                _data[pair.Key.Name] = JArray.FromObject(pair.Value.GetType().GetProperty("Binding").GetValue(pair.Value));

            if (commit) File.WriteAllText(FileName, _data.ToString(Formatting.Indented));
        }
    }
}
