using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Core
{
    public class AccountRecipientComparer : IComparer<AccountRecipient>
    {
        private readonly string searchText;

        public AccountRecipientComparer(string searchText)
        {
            // The search text is lowered once here; a null value throws on construction.
            this.searchText = searchText.ToLower();
        }

        /// <summary>
        /// Compares two account recipients, ensuring that:
        /// 1) Strings that start with searchText appear first
        /// 2) Otherwise, sort alphabetically
        /// </summary>
        public int Compare(AccountRecipient first, AccountRecipient second)
        {
            try
            {
                // Null recipients and null addresses become empty, so they sort first among
                // non-matches under ordinal order, and an empty address matches only an empty search text.
                var firstRecipientAddress = first?.GetRecipientAddress() ?? string.Empty;
                var secondRecipientAddress = second?.GetRecipientAddress() ?? string.Empty;

                var firstStartsWithSearchText = firstRecipientAddress?.StartsWith(searchText, StringComparison.OrdinalIgnoreCase) ?? false;
                var secondStartsWithSearchText = secondRecipientAddress?.StartsWith(searchText, StringComparison.OrdinalIgnoreCase) ?? false;
                // Prefix matches rank before non-matches; within each group the order is ordinal,
                // so uppercase letters sort before lowercase.
                if (firstStartsWithSearchText && !secondStartsWithSearchText)
                {
                    return -1;
                }

                if (!firstStartsWithSearchText && secondStartsWithSearchText)
                {
                    return 1;
                }
                
                return string.Compare(firstRecipientAddress, secondRecipientAddress, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                // Any other failure treats the two recipients as equal.
                return 0;
            }
        }
    }
}
