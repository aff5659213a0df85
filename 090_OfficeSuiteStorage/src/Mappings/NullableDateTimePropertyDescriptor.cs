/*
 * Exposes a typed Set action for a nullable DateTime entity property. Assigning Set rebuilds
 * SetValue, which reads the column through ReadValue and unboxes it as DateTime?, so a null read
 * value reaches Set as null.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class NullableDateTimePropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, DateTime?> set;
        public Action<T, DateTime?> Set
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
                    var val = ReadValue(d);
                    set(e, val == DBNull.Value ? (DateTime?)null : (DateTime?)val);
                };
            }
        }
    }
}
