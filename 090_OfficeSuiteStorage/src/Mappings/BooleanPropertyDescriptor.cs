/*
 * Exposes a typed Set action for a bool entity property. Assigning Set also rebuilds SetValue,
 * which reads the column through ReadValue and unboxes it as bool before calling Set.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class BooleanPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, bool> set;
        public Action<T, bool> Set
        {
            get
            {
                return set;
            }
            set
            {
                set = value;
                SetValue = (e, d) => set(e, (bool)ReadValue(d));
            }
        }
    }
}
