// Stand-in for the SQLiteNetExtensions package (not served for this build): reads rows together with
// the rows their relationships point at, over sqlite-net.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using SQLiteNetExtensions.Attributes;
using static SQLiteNetExtensions.Interfaces.MappingAccess;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// The rows matching filter (all rows when null), each with its relationships loaded: one
        /// level, or the whole tree of cascade-read relationships when recursive.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var elements = (filter == null ? conn.Table<T>() : conn.Table<T>().Where(filter)).ToList();
            foreach (var element in elements)
                LoadChildren(conn, element, recursive, new HashSet<string>());
            return elements;
        }

        /// <summary>
        /// The row with primary key pk and its relationships, or default(T) when there is none.
        /// </summary>
        public static T FindWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Find<T>(pk);
            if (element != null)
                LoadChildren(conn, element, recursive, new HashSet<string>());
            return element;
        }

        private static void LoadChildren(SQLiteConnection conn, object element, bool recursive, HashSet<string> seen)
        {
            var type = element.GetType();
            var pk = PrimaryKey(conn, element);
            // A row already loaded on this path is not loaded again, so cycles end.
            if (!seen.Add(type.FullName + "#" + pk))
                return;
            foreach (var relationship in Relationship.Of(type))
            {
                var map = conn.GetMapping(relationship.ChildType);
                List<object> children;
                if (relationship.OnOwner)
                {
                    var key = relationship.ForeignKey.GetValue(element);
                    var child = key == null ? null : conn.Find(key, map);
                    children = child == null ? new List<object>() : new List<object> { child };
                }
                else
                {
                    var sql = "select * from " + Quote(map.TableName) + " where " + Quote(Column(map, relationship.ForeignKey)) + " = ?";
                    children = pk == null ? new List<object>() : conn.Query(map, sql, pk);
                }
                if (relationship.Many)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(relationship.ChildType));
                    children.ForEach(c => list.Add(c));
                    relationship.Property.SetValue(element, list);
                }
                else
                {
                    relationship.Property.SetValue(element, children.FirstOrDefault());
                }
                if (recursive && relationship.Has(CascadeOperation.CascadeRead))
                    children.ForEach(c => LoadChildren(conn, c, true, seen));
            }
        }
    }
}
