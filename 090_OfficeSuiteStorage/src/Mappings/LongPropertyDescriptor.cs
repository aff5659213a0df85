/*
 * Exposes a typed Set action for a long entity property. Assigning Set rebuilds SetValue, which
 * reads the column through ReadValue and unboxes it as long before calling Set.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class LongPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, long> set;
        public Action<T, long> Set
        {
            get
            {
                return set;
            }
            set
            {
                set = value;
                SetValue = (e, d) => set(e, (long)ReadValue(d));
            }
        }
    }
}
