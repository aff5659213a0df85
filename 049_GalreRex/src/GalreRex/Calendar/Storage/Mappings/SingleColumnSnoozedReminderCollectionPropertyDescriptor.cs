/*
 * Column mapping descriptor that turns a stored string into a
 * SingleColumnSnoozedReminderCollection and hands it to a caller-supplied assignment action.
 */
using System;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Storage.Mappings;

namespace OfficeSuite.Calendar.Storage.Mappings
{
    public class SingleColumnSnoozedReminderCollectionPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, SingleColumnSnoozedReminderCollection> set;

        public Action<T, SingleColumnSnoozedReminderCollection> Set
        {
            get => set;
            set
            {
                set = value;
                // Assigning Set also replaces the inherited SetValue. The lambda reads the field
                // when it runs, so a later Set replaces the action, and a null Set fails only when
                // a row is mapped.
                SetValue = (e, d) =>
                {
                    set.Invoke(e, (SingleColumnSnoozedReminderCollection)(string)ReadValue(d));
                };
            }
        }
    }
}
