// Stand-in for the SQLiteNetExtensions package (not served for this build): reads and writes keys
// through sqlite-net's table mapping. The published package has no Interfaces namespace; callers
// import it, so these helpers live here.
using System;
using System.Reflection;
using SQLite;

namespace SQLiteNetExtensions.Interfaces
{
    internal static class MappingAccess
    {
        public static object PrimaryKey(SQLiteConnection conn, object element)
        {
            return conn.GetMapping(element.GetType()).PK?.GetValue(element);
        }

        public static string Column(TableMapping map, PropertyInfo property)
        {
            return map.FindColumnWithPropertyName(property.Name)?.Name ?? property.Name;
        }

        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Sets a key property, converting between key types (int into int?, long into int...).
        /// </summary>
        public static void SetKey(PropertyInfo property, object target, object value)
        {
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            property.SetValue(target, value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type));
        }
    }
}
