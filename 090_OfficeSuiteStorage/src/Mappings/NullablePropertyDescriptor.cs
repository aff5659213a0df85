/*
 * Generic form of the nullable descriptors for any value type. Assigning Set rebuilds SetValue,
 * which reads the column through ReadValue and unboxes it as TValueType?, so a null read value
 * reaches Set as null.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class NullablePropertyDescriptor<T, TValueType>: PropertyDescriptor<T>
        where TValueType : struct
    {
        private Action<T, TValueType?> set;
        public Action<T, TValueType?> Set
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
                    // Unboxing needs the exact boxed type: with TValueType as int, a column read
                    // as a boxed long throws InvalidCastException here.
                    var val = ReadValue(d);
                    set(e, val == DBNull.Value ? (TValueType?)null : (TValueType?)val);
                };
            }
        }
    }
}
