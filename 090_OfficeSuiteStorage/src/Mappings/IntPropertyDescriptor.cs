/*
 * Exposes a typed Set action for an int entity property. Assigning Set rebuilds SetValue, which
 * reads the column through ReadValue, unboxes it as long and narrows it to int.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class IntPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, int> set;
        public Action<T, int> Set
        {
            get
            {
                return set;
            }
            set
            {
                set = value;
                // Unboxing needs the exact boxed type, so the value is taken out as long first;
                // unboxing a boxed long straight to int would throw InvalidCastException.
                SetValue = (e, d) => set(e, (int)(long)ReadValue(d));
            }
        }
    }
}
