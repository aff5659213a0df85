/*
 * Exposes a typed Set action for a nullable ulong entity property. Assigning Set rebuilds
 * SetValue, which reads the column through ReadValue, unboxes it as long? and reinterprets it as
 * ulong?.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class NullableULongPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, ulong?> set;
        public Action<T, ulong?> Set
        {
            get
            {
                return set;
            }
            set
            {
                set = value;
                SetValue = (e, d) =>
                {
                    // The long-to-ulong conversion reinterprets the bits in an unchecked context,
                    // so a stored -1 arrives as 18446744073709551615.
                    var val = ReadValue(d);
                    set(e, val == DBNull.Value ? (ulong?)null : (ulong?)((long?)val));
                };
            }
        }
    }
}
