// Stand-in for the SQLiteNetExtensions package (not served for this build): finds the relationships
// that [OneToMany]/[OneToOne] and [ForeignKey] declare on a model type.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions
{
    /// <summary>
    /// One relationship property of a model type. ForeignKey sits on the owner (OnOwner, one-to-one
    /// only) or on the child type.
    /// </summary>
    internal class Relationship
    {
        private static readonly ConcurrentDictionary<Type, Relationship[]> Known = new ConcurrentDictionary<Type, Relationship[]>();

        public PropertyInfo Property;
        public Type ChildType;
        public bool Many;
        public PropertyInfo ForeignKey;
        public bool OnOwner;
        public CascadeOperation Cascade;

        public bool Has(CascadeOperation operation)
        {
            return (Cascade & operation) == operation;
        }

        /// <summary>
        /// The related objects the owner holds in memory: none when the property is null.
        /// </summary>
        public List<object> Values(object owner)
        {
            var value = Property.GetValue(owner);
            if (value == null)
                return new List<object>();
            return Many ? ((IEnumerable)value).Cast<object>().Where(v => v != null).ToList() : new List<object> { value };
        }

        public static Relationship[] Of(Type type)
        {
            return Known.GetOrAdd(type, Find);
        }

        private static Relationship[] Find(Type type)
        {
            var found = new List<Relationship>();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = property.GetCustomAttribute<RelationshipAttribute>(true);
                if (attribute == null)
                    continue;
                var many = attribute is OneToManyAttribute;
                var relationship = new Relationship
                {
                    Property = property,
                    Many = many,
                    ChildType = many ? property.PropertyType.GetGenericArguments().Single() : property.PropertyType,
                    Cascade = attribute.CascadeOperations
                };
                relationship.ForeignKey = many ? null : KeyTo(type, relationship.ChildType);
                relationship.OnOwner = relationship.ForeignKey != null;
                relationship.ForeignKey = relationship.ForeignKey ?? KeyTo(relationship.ChildType, type);
                // Without a foreign key to follow the relationship is left alone.
                if (relationship.ForeignKey != null)
                    found.Add(relationship);
            }
            return found.ToArray();
        }

        /// <summary>
        /// The first property of holder marked [ForeignKey] to target or a base of target.
        /// </summary>
        private static PropertyInfo KeyTo(Type holder, Type target)
        {
            return holder.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType.IsAssignableFrom(target) == true);
        }
    }
}
