/*
 * Exposes a typed Set action for a nullable long entity property. Assigning Set rebuilds SetValue,
 * which reads the column through ReadValue and unboxes it as long?, so a null read value reaches
 * Set as null.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class NullableLongPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, long?> set;
        public Action<T, long?> Set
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
                    set(e, val == DBNull.Value ? (long?)null : (long?)val);
                };
            }
        }
    }
}
