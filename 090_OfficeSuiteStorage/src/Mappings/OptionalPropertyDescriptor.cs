/*
 * Base for descriptors of columns that a record need not contain. The constructor marks the
 * property as not required, and ReadOptionalValue reads the column only when it is found by name.
 */
using System.Data;

namespace OfficeSuite.Storage.Mappings
{
    public abstract class OptionalPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        public OptionalPropertyDescriptor()
        {
            IsRequired = false;
        }

        protected object ReadOptionalValue(IDataRecord dataRecord)
        {
            object val = null;
            // The column is looked up by Name even when Index is set, and only a non-negative
            // ordinal leads to a read.
            if (dataRecord.GetOrdinal(Name) >= 0)
            {
                val = ReadValue(dataRecord);
            }

            return val;
        }
    }
}
