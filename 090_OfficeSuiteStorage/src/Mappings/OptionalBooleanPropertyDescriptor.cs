/*
 * Maps a bool property whose column may be absent from the record. SetValue calls Set only when
 * ReadOptionalValue returns a value, so the entity keeps its current value otherwise.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class OptionalBooleanPropertyDescriptor<T> : OptionalPropertyDescriptor<T>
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
                SetValue = (e, d) =>
                {
                    // ReadOptionalValue is called twice, once for the null test and once for the
                    // value, so the column is read twice.
                    if (ReadOptionalValue(d) != null)
                    {
                        set(e, (bool)ReadOptionalValue(d));
                    }
                };
            }
        }
    }
}
