// Stand-in for the SQLiteNetExtensions package (not served for this build): inserts, updates and
// deletes rows together with their relationships, over sqlite-net.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using SQLiteNetExtensions.Attributes;
using static SQLiteNetExtensions.Interfaces.MappingAccess;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Inserts element and the objects of its cascade-insert relationships with their foreign
        /// keys set; with recursive their relationships too, all the way down.
        /// </summary>
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            InsertAllWithChildren(conn, new[] { element }, false, recursive);
        }

        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            InsertAllWithChildren(conn, new[] { element }, true, recursive);
        }

        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            InsertAllWithChildren(conn, elements, false, recursive);
        }

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            InsertAllWithChildren(conn, elements, true, recursive);
        }

        /// <summary>
        /// Updates the row, then points the related rows' foreign keys at it. A relationship that is
        /// null in memory is left as it is in the database.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            conn.RunInTransaction(() =>
            {
                var relationships = Relationship.Of(element.GetType());
                foreach (var relationship in relationships.Where(r => r.OnOwner))
                    LinkOwner(conn, relationship, element);
                conn.Update(element);
                var pk = PrimaryKey(conn, element);
                foreach (var relationship in relationships.Where(r => !r.OnOwner && r.Property.GetValue(element) != null))
                    StoreKeys(conn, relationship, pk, relationship.Values(element));
            });
        }

        /// <summary>
        /// Deletes the objects; with recursive also the objects held in their cascade-delete
        /// relationships, as loaded in memory (read them with children first).
        /// </summary>
        public static void DeleteAll(this SQLiteConnection conn, IEnumerable objects, bool recursive = false)
        {
            var all = new List<object>();
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var element in objects)
                Collect(element, recursive, all, seen);
            conn.RunInTransaction(() => all.ForEach(element => conn.Delete(element)));
        }

        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            DeleteAll(conn, new[] { element }, recursive);
        }

        public static void DeleteAllIds<T>(this SQLiteConnection conn, IEnumerable<object> primaryKeyValues)
        {
            var map = conn.GetMapping<T>();
            var ids = primaryKeyValues.ToList();
            conn.RunInTransaction(() =>
            {
                // In chunks, so the parameters stay below SQLite's limit.
                for (var i = 0; i < ids.Count; i += 500)
                {
                    var chunk = ids.Skip(i).Take(500).ToArray();
                    conn.Execute("delete from " + Quote(map.TableName) + " where " + Quote(map.PK.Name) + " in (" + string.Join(",", chunk.Select(_ => "?")) + ")", chunk);
                }
            });
        }

        private static void InsertAllWithChildren(SQLiteConnection conn, IEnumerable elements, bool replace, bool recursive)
        {
            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            conn.RunInTransaction(() =>
            {
                foreach (var element in elements)
                    Write(conn, element, replace, true, recursive, done);
            });
        }

        /// <summary>
        /// Writes element; with withChildren also its cascade-insert relationships, which in turn
        /// take theirs along only when recursive.
        /// </summary>
        private static void Write(SQLiteConnection conn, object element, bool replace, bool withChildren, bool recursive, HashSet<object> done)
        {
            if (element == null || !done.Add(element))
                return;
            var relationships = withChildren ? Relationship.Of(element.GetType()) : new Relationship[0];
            // A row the owner points at is written first, so the owner can take its key.
            foreach (var relationship in relationships.Where(r => r.OnOwner))
            {
                if (relationship.Has(CascadeOperation.CascadeInsert))
                    relationship.Values(element).ForEach(c => Write(conn, c, replace, recursive, recursive, done));
                LinkOwner(conn, relationship, element);
            }
            if (replace)
                conn.InsertOrReplace(element);
            else
                conn.Insert(element);
            var pk = PrimaryKey(conn, element);
            foreach (var relationship in relationships.Where(r => !r.OnOwner))
            {
                var children = relationship.Values(element);
                if (!relationship.Has(CascadeOperation.CascadeInsert))
                {
                    StoreKeys(conn, relationship, pk, children);
                    continue;
                }
                foreach (var child in children)
                {
                    SetKey(relationship.ForeignKey, child, pk);
                    Write(conn, child, replace, recursive, recursive, done);
                }
            }
        }

        private static void LinkOwner(SQLiteConnection conn, Relationship relationship, object element)
        {
            var child = relationship.Property.GetValue(element);
            if (child != null)
                SetKey(relationship.ForeignKey, element, PrimaryKey(conn, child));
        }

        /// <summary>
        /// Sets the children's foreign key to pk in memory and in their rows, and clears it on rows
        /// that point at pk but are no longer among the children (unless the key is their primary key).
        /// </summary>
        private static void StoreKeys(SQLiteConnection conn, Relationship relationship, object pk, List<object> children)
        {
            var map = conn.GetMapping(relationship.ChildType);
            if (map.PK == null)
                return;
            var table = Quote(map.TableName);
            var key = Column(map, relationship.ForeignKey);
            var childKeys = new List<object>();
            foreach (var child in children)
            {
                var childKey = map.PK.GetValue(child);
                SetKey(relationship.ForeignKey, child, pk);
                conn.Execute("update " + table + " set " + Quote(key) + " = ? where " + Quote(map.PK.Name) + " = ?", pk, childKey);
                childKeys.Add(map.PK.GetValue(child));
            }
            if (key == map.PK.Name)
                return;
            var sql = "update " + table + " set " + Quote(key) + " = null where " + Quote(key) + " = ?";
            if (childKeys.Count > 0)
                sql += " and " + Quote(map.PK.Name) + " not in (" + string.Join(",", childKeys.Select(_ => "?")) + ")";
            conn.Execute(sql, new[] { pk }.Concat(childKeys).ToArray());
        }

        private static void Collect(object element, bool recursive, List<object> all, HashSet<object> seen)
        {
            if (element == null || !seen.Add(element))
                return;
            all.Add(element);
            if (!recursive)
                return;
            foreach (var relationship in Relationship.Of(element.GetType()).Where(r => r.Has(CascadeOperation.CascadeDelete)))
                relationship.Values(element).ForEach(c => Collect(c, true, all, seen));
        }
    }
}
