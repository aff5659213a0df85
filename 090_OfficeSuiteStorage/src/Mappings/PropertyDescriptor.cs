/*
 * Base for all property descriptors, pairing a column Name or Index with a Get delegate for
 * writing and a SetValue delegate for reading. Subclasses build SetValue when their typed Set is
 * assigned, and each SetValue reads its column through ReadValue at call time.
 */
using System;
using System.Data;

namespace OfficeSuite.Storage.Mappings
{
    public abstract class PropertyDescriptor<T> : IPropertyDescriptor<T>
    {
        public virtual string Name
        {
            get;
            set;
        }

        public virtual bool IsIdentity
        {
            get;
            set;
        }

        /// <summary>
        /// When set, ReadValue reads by this ordinal instead of by Name.
        /// </summary>
        public int? Index
        {
            get;
            set;
        }

        public virtual Func<T, object> Get
        {
            get;
            set;
        }
        /// <summary>
        /// Stays null until a subclass assigns it, which the typed descriptors do only when their
        /// Set is assigned.
        /// </summary>
        public Action<T, IDataRecord> SetValue
        {
            get;
            protected set;
        }
        /// <summary>
        /// Returns the raw column value, replacing DBNull with default of the entity type T.
        /// </summary>
        protected object ReadValue(IDataRecord dataRecord)
        {
            // Example: with Index 3 the value comes from GetValue(3); with Index null it comes
            // from the indexer by Name.
            var val = Index != null ? dataRecord.GetValue((int)Index) : dataRecord[Name];
            if (val == DBNull.Value)
            {
                val = default(T);
            }

            return val;
        }

        /// <summary>
        /// Defaults to true; OptionalPropertyDescriptor sets it to false in its constructor.
        /// </summary>
        public bool IsRequired { get; set; } = true;
    }
}
