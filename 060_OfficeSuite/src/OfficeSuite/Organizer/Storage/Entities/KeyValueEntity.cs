/*
 * Base for key/value setting rows, holding Key and Value as tracked columns identified by
 * SettingColumn bits. Reads check the column via VerifyPartialRead; writes call
 * OnBeforeSetterInvoked and set the column's bit in modificationBits when the value changes or the
 * column was not yet loaded. Subclasses fill key and value directly in their constructors.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Entities
{
    public class KeyValueEntity : DataItem
    {
        /// <summary>
        /// Both start as empty strings, and neither setter ever stores null.
        /// </summary>
        protected string key = string.Empty;
        protected string value = string.Empty;

        public string Key
        {
            get
            {
                VerifyPartialRead((ulong)SettingColumn.Key);
                return key;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)SettingColumn.Key);
                // A null assignment is dropped silently: the old key stays and no bit is set.
                if (value != null && (value != key || !isLoaded))
                {
                    modificationBits |= (ulong)SettingColumn.Key;
                    key = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)SettingColumn.Key);
                }
            }
        }

        public string Value
        {
            get
            {
                VerifyPartialRead((ulong)SettingColumn.Value);
                return value;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)SettingColumn.Value);
                // Here value is the setter argument and this.value the field, so the comparison
                // needs the this prefix.
                if (value != null && (value != this.value || !isLoaded))
                {
                    modificationBits |= (ulong)SettingColumn.Value;
                    this.value = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)SettingColumn.Value);
                }
            }
        }
    }
}
