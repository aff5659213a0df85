using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{
    /// <summary>
    /// Base for string key/value records, with Key on bit 2 and Value on bit 4.
    /// </summary>
    public class KeyValueEntity : DataItem
    {
        /// <summary>
        /// Both start as empty strings rather than null, and the setters refuse null, so neither is
        /// ever null once constructed.
        /// </summary>
        protected string key = string.Empty;
        protected string value = string.Empty;

        public string Key
        {
            get
            {
                VerifyPartialRead(2ul);
                return key;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool __propertyInitialized = IsPropertyLoaded(2ul);
                // A null assignment is ignored silently: no modification bit is set and the old
                // key stays.
                if (value != null && (value != key || !__propertyInitialized))
                {
                    modificationBits |= 2ul;
                    key = value;
                    if (!__propertyInitialized)
                        ClearPartialReadFlag(2ul);
                }
            }
        }

        public string Value
        {
            get
            {
                VerifyPartialRead(4ul);
                return value;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool __propertyInitialized = IsPropertyLoaded(4ul);
                // "value" is the setter argument here and "this.value" is the field; null is
                // ignored as with Key.
                if (value != null && (value != this.value || !__propertyInitialized))
                {
                    modificationBits |= 4ul;
                    this.value = value;
                    if (!__propertyInitialized)
                        ClearPartialReadFlag(4ul);
                }
            }
        }
    }
}
