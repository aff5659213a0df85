/*
 * Mapping descriptor that reads a column as a string, converts it to a SingleDayOfWeekCollection
 * and passes it to the assigned action.
 */
using System;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Storage.Mappings;

namespace OfficeSuite.Calendar.Storage.Mappings
{
    public class SingleDayOfWeekCollectionPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, SingleDayOfWeekCollection> set;

        public Action<T, SingleDayOfWeekCollection> Set
        {
            get => set;
            set
            {
                set = value;
                // Setting Set rewires SetValue. The lambda reads the set field when a row is
                // mapped, so reassigning Set takes effect at once.
                SetValue = (e, d) =>
                {
                    set.Invoke(e, (SingleDayOfWeekCollection)(string)ReadValue(d));
                };
            }
        }
    }
}
