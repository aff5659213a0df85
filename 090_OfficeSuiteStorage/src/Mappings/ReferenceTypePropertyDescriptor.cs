/*
 * Exposes a typed Set action for a reference-type entity property. Assigning Set rebuilds
 * SetValue, which reads the column through ReadValue and casts it to TPropType; null passes the
 * cast, while a value of another type throws InvalidCastException.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class ReferenceTypePropertyDescriptor<T, TPropType>: PropertyDescriptor<T>
        where TPropType : class
    {
        private Action<T, TPropType> set;
        public Action<T, TPropType> Set
        {
            get
            {
                return set;
            }
            set
            {
                set = value;
                SetValue = (e, d) => set(e, (TPropType)ReadValue(d));
            }
        }
    }
}
