/*
 * Maps an int property whose column may be absent from the record. SetValue calls Set only when
 * ReadOptionalValue returns a value, which is unboxed as long and narrowed to int.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class OptionalIntPropertyDescriptor<T> : OptionalPropertyDescriptor<T>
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
                SetValue = (e, d) =>
                {
                    // When the read returns null, Set is skipped and the entity's existing value
                    // is left untouched.
                    if (ReadOptionalValue(d) != null)
                    {
                        set(e, (int)(long)ReadOptionalValue(d));
                    }
                };
            }
        }
    }
}
