// Stand-in for the SQLiteNetExtensions package (not served for this build): the relationship and
// foreign key attributes the models put on their properties.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// What a relationship takes along when its owner is read, inserted or deleted.
    /// </summary>
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1 << 1,
        CascadeInsert = 1 << 2,
        CascadeDelete = 1 << 3,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    /// <summary>
    /// Derives from sqlite-net's IgnoreAttribute, so a relationship property is never mapped as a column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>
    /// A List of children whose [ForeignKey] property holds the owner's primary key.
    /// </summary>
    public class OneToManyAttribute : RelationshipAttribute
    {
    }

    /// <summary>
    /// A single related row: either the owner holds a [ForeignKey] to it, or it holds one to the owner.
    /// </summary>
    public class OneToOneAttribute : RelationshipAttribute
    {
    }

    /// <summary>
    /// Marks the column that holds the primary key of ForeignType. It is an index too, so the
    /// inherited Name names that index.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; private set; }
    }
}
