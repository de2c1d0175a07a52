// Stand-in for the TG.Blazor.IndexedDB package (not served for this build): the schema, record and
// query shapes its IndexedDBManager takes.
using System;
using System.Collections.Generic;

namespace TG.Blazor.IndexedDB
{
    /// <summary>
    /// A database: its name, the version to open it at and the stores that version has.
    /// </summary>
    public class DbStore
    {
        public string DbName { get; set; }
        public int Version { get; set; }
        public List<StoreSchema> Stores { get; set; } = new List<StoreSchema>();
    }

    public class StoreSchema
    {
        public string Name { get; set; }
        public IndexSpec PrimaryKey { get; set; }
        public List<IndexSpec> Indexes { get; set; } = new List<IndexSpec>();
    }

    /// <summary>
    /// A key or index: KeyPath names the record property it reads; Auto makes the store number new
    /// records itself.
    /// </summary>
    public class IndexSpec
    {
        public string Name { get; set; }
        public string KeyPath { get; set; }
        public bool Auto { get; set; }
    }

    public class StoreRecord<T>
    {
        public string Storename { get; set; }
        public T Data { get; set; }
    }

    public class StoreIndexQuery<TInput>
    {
        public string Storename { get; set; }
        public string IndexName { get; set; }
        public TInput QueryValue { get; set; }
    }

    public class IndexedDBNotificationArgs : EventArgs
    {
    }
}
