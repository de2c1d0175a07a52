// Stand-in for the TG.Blazor.IndexedDB package and the browser IndexedDB behind it (not served for
// this build): databases live in memory for the life of the process, keyed by DbName, so every
// manager opened on the same name sees the same stores. Records are kept as JSON (Newtonsoft.Json).
// No JavaScript runs: the IJSRuntime argument is accepted for the callers' sake, may be null and is
// not used.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TG.Blazor.IndexedDB
{
    public class IndexedDBManager
    {
        private static readonly ConcurrentDictionary<string, Database> Databases = new ConcurrentDictionary<string, Database>();
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        private readonly DbStore dbStore;
        private Database database;

        public IndexedDBManager(DbStore dbStore, IJSRuntime jsRuntime)
        {
            this.dbStore = dbStore;
        }

        /// <summary>
        /// The version of the opened database; before opening, the version asked for.
        /// </summary>
        public int CurrentVersion
        {
            get { return database?.Version ?? dbStore.Version; }
        }

        /// <summary>
        /// Opens the database. At a higher version than it has, the stores it lacks are created (as
        /// IndexedDB's upgrade does); existing stores and their records stay.
        /// </summary>
        public Task OpenDb()
        {
            var opened = Databases.GetOrAdd(dbStore.DbName ?? string.Empty, _ => new Database());
            lock (opened)
            {
                if (dbStore.Version > opened.Version)
                {
                    foreach (var schema in dbStore.Stores.Where(s => !opened.Stores.ContainsKey(s.Name)))
                        opened.Stores[schema.Name] = new Store { Schema = schema };
                    opened.Version = dbStore.Version;
                }
            }
            database = opened;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds a record; like IndexedDB's add it fails when the key is already there.
        /// </summary>
        public async Task AddRecord<T>(StoreRecord<T> recordToAdd)
        {
            Write(recordToAdd.Storename, recordToAdd.Data, false);
        }

        /// <summary>
        /// Puts a record: adds it or replaces the one with the same key.
        /// </summary>
        public async Task UpdateRecord<T>(StoreRecord<T> recordToUpdate)
        {
            Write(recordToUpdate.Storename, recordToUpdate.Data, true);
        }

        public async Task ClearStore(string storeName)
        {
            Use(storeName, store => store.Records.Clear());
        }

        public async Task DeleteRecord<TInput>(string storeName, TInput id)
        {
            Use(storeName, store => store.Records.Remove(ToToken(id)));
        }

        /// <summary>
        /// All records of the store in key order.
        /// </summary>
        public async Task<List<TResult>> GetRecords<TResult>(string storeName)
        {
            return Use(storeName, store => store.Records.Values.ToList()).Select(Read<TResult>).ToList();
        }

        public async Task<TResult> GetRecordById<TInput, TResult>(string storeName, TInput id)
        {
            var json = Use(storeName, store => store.Records.TryGetValue(ToToken(id), out var found) ? found : null);
            return json == null ? default(TResult) : Read<TResult>(json);
        }

        /// <summary>
        /// The first record, in key order, whose index value equals the query value.
        /// </summary>
        public async Task<TResult> GetRecordByIndex<TInput, TResult>(StoreIndexQuery<TInput> searchQuery)
        {
            var json = ByIndex(searchQuery).FirstOrDefault();
            return json == null ? default(TResult) : Read<TResult>(json);
        }

        public async Task<IList<TResult>> GetAllRecordsByIndex<TInput, TResult>(StoreIndexQuery<TInput> searchQuery)
        {
            return ByIndex(searchQuery).Select(Read<TResult>).ToList();
        }

        private void Write<T>(string storeName, T data, bool replace)
        {
            var record = JObject.FromObject(data, JsonSerializer.Create(Settings));
            Use(storeName, store =>
            {
                var keyPath = store.Schema.PrimaryKey?.KeyPath;
                var key = Value(record, keyPath);
                // An auto key is given to records that have none (0 counts as none, as for SQLite).
                if (store.Schema.PrimaryKey?.Auto == true && (key == null || key.Type == JTokenType.Null || (key.Type == JTokenType.Integer && (long)key == 0)))
                {
                    key = new JValue(store.NextKey);
                    var property = record.Properties().FirstOrDefault(p => string.Equals(p.Name, keyPath, StringComparison.OrdinalIgnoreCase));
                    record[property?.Name ?? keyPath] = key;
                }
                if (key == null || key.Type == JTokenType.Null)
                    throw new InvalidOperationException("DataError: the record has no value at key path '" + keyPath + "' of store '" + storeName + "'.");
                if (!replace && store.Records.ContainsKey(key))
                    throw new InvalidOperationException("ConstraintError: store '" + storeName + "' already has a record with key " + key + ".");
                if (key.Type == JTokenType.Integer && (long)key >= store.NextKey)
                    store.NextKey = (long)key + 1;
                store.Records[key] = record.ToString(Formatting.None);
                return 0;
            });
        }

        private List<string> ByIndex<TInput>(StoreIndexQuery<TInput> query)
        {
            var wanted = ToToken(query.QueryValue);
            return Use(query.Storename, store =>
            {
                var index = store.Schema.Indexes?.FirstOrDefault(i => i.Name == query.IndexName)
                    ?? throw new InvalidOperationException("NotFoundError: store '" + query.Storename + "' has no index '" + query.IndexName + "'.");
                return store.Records.Values.Where(json =>
                {
                    var value = Value(JObject.Parse(json), index.KeyPath);
                    return value != null && (JToken.DeepEquals(value, wanted) || (value is JValue && value.ToString() == wanted.ToString()));
                }).ToList();
            });
        }

        /// <summary>
        /// Runs action on the named store under the database's lock, opening the database first if needed.
        /// </summary>
        private TResult Use<TResult>(string storeName, Func<Store, TResult> action)
        {
            if (database == null)
                OpenDb();
            lock (database)
            {
                if (storeName == null || !database.Stores.TryGetValue(storeName, out var store))
                    throw new InvalidOperationException("NotFoundError: database '" + dbStore.DbName + "' has no store '" + storeName + "'.");
                return action(store);
            }
        }

        private void Use(string storeName, Action<Store> action)
        {
            Use(storeName, store => { action(store); return 0; });
        }

        /// <summary>
        /// The value at a dotted key path, matching property names without regard to case.
        /// </summary>
        private static JToken Value(JObject record, string keyPath)
        {
            JToken value = record;
            foreach (var part in (keyPath ?? string.Empty).Split('.'))
                value = (value as JObject)?.GetValue(part, StringComparison.OrdinalIgnoreCase);
            return value;
        }

        private static JToken ToToken(object value)
        {
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        private static TResult Read<TResult>(string json)
        {
            return JsonConvert.DeserializeObject<TResult>(json, Settings);
        }

        private class Database
        {
            public int Version;
            public Dictionary<string, Store> Stores = new Dictionary<string, Store>();
        }

        private class Store
        {
            public StoreSchema Schema;
            public long NextKey = 1;
            public SortedDictionary<JToken, string> Records = new SortedDictionary<JToken, string>(new KeyOrder());
        }

        /// <summary>
        /// IndexedDB's key order: numbers, then dates, then strings, then anything else.
        /// </summary>
        private class KeyOrder : IComparer<JToken>
        {
            public int Compare(JToken a, JToken b)
            {
                var rank = Rank(a).CompareTo(Rank(b));
                if (rank != 0)
                    return rank;
                if (Rank(a) == 0)
                    return ((double)a).CompareTo((double)b);
                if (Rank(a) == 1)
                    return ((DateTime)a).CompareTo((DateTime)b);
                return string.CompareOrdinal(a.ToString(Formatting.None), b.ToString(Formatting.None));
            }

            private static int Rank(JToken token)
            {
                var type = token.Type;
                return type == JTokenType.Integer || type == JTokenType.Float ? 0 : type == JTokenType.Date ? 1 : type == JTokenType.String ? 2 : 3;
            }
        }
    }
}
