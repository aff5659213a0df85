/*
 * Exposes a typed Set action for a string entity property. Assigning Set rebuilds SetValue, which
 * reads the column through ReadValue and passes it on as a string, or as null when no value is
 * present.
 */
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class StringPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, string> set;
        public Action<T, string> Set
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
                    string strVal = null;
                    // Any value other than DBNull must be a string, or the cast throws
                    // InvalidCastException.
                    if (val != DBNull.Value)
                    {
                        strVal = (string)val;
                    }
                    set(e, strVal);
                };
            }
        }
    }
}
