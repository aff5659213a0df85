/*
 * Row holding a display name and an email address, each tracked as its own column bit. Both
 * properties share one pattern: the getter calls VerifyPartialRead for the column, and the setter
 * calls OnBeforeSetterInvoked and then sets the bit in modificationBits on a real change or when
 * the column was not yet loaded. The internal constructor fills both fields without flagging them.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{
    public class IgnoredEmailAddress : DataItem, ICacheItem
    {
        private string displayName;

        private string email;

        internal IgnoredEmailAddress(string displayName, string email)
        {
            this.displayName = displayName;
            this.email = email;
        }

        public IgnoredEmailAddress() { }

        public string DisplayName
        {
            get { VerifyPartialRead((ulong)IgnoredEmailAddressColumn.DisplayName); return displayName; }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)IgnoredEmailAddressColumn.DisplayName);
                // Example: loaded as "A" and set to "A" again, nothing is flagged; set while
                // unloaded, the bit is set and the partial-read flag cleared.
                if (value != displayName || !isLoaded)
                {
                    modificationBits |= (ulong)IgnoredEmailAddressColumn.DisplayName;
                    displayName = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)IgnoredEmailAddressColumn.DisplayName);
                }
            }
        }

        public string Email
        {
            get { VerifyPartialRead((ulong)IgnoredEmailAddressColumn.Email); return email; }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)IgnoredEmailAddressColumn.Email);
                // Same rule as DisplayName, on the Email column bit.
                if (value != email || !isLoaded)
                {
                    modificationBits |= (ulong)IgnoredEmailAddressColumn.Email;
                    email = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)IgnoredEmailAddressColumn.Email);
                }
            }
        }
    }
}
