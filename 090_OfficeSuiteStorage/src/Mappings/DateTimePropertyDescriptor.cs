/*
 * Exposes a typed Set action for a DateTime entity property. Assigning Set also rebuilds SetValue,
 * which reads the column through ReadValue and unboxes the value as DateTime before calling Set.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class DateTimePropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, DateTime> set;
        public Action<T, DateTime> Set
        {
            get
            {
                return set;
            }
            set
            {
                set = value;
                SetValue = (e, d) => set(e, (DateTime)ReadValue(d));
            }
        }
    }
}
