/*
 * Exposes a typed Set action for a ulong entity property. Assigning Set rebuilds SetValue, which
 * reads the column through ReadValue, unboxes it as long and reinterprets it as ulong.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class ULongPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, ulong> set;
        public Action<T, ulong> Set
        {
            get
            {
                return set;
            }
            set
            {
                set = value;
                // The long-to-ulong conversion keeps the bits in an unchecked context, so a stored
                // -1 becomes 18446744073709551615.
                SetValue = (e, d) => set(e, (ulong)(long)ReadValue(d));
            }
        }
    }
}
