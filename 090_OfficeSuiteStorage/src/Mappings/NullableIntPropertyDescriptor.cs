/*
 * Exposes a typed Set action for a nullable int entity property. Assigning Set rebuilds SetValue,
 * which reads the column through ReadValue, unboxes it as long? and narrows it to int?.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class NullableIntPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, int?> set;
        public Action<T, int?> Set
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
                    // A null read value stays null through both casts; a non-null value must be a
                    // boxed long, and is narrowed to int only after it is unboxed.
                    var val = ReadValue(d);
                    set(e, val == DBNull.Value ? (int?)null : (int?)((long?)val));
                };
            }
        }
    }
}
