/*
 * Orders address view models for a search. Entries whose DisplayName starts with the search text,
 * ignoring case through ToLower, come first, and ties fall back to an ordinal comparison of the
 * names. For example, with search "an", "Anna" sorts before "Bob" (-1) even though ordinal order
 * would agree anyway, and "Andy" sorts before "Zack" but after "Amy" only if both or neither
 * match.
 */
using System;
using System.Collections.Generic;
using GalreRex.Mail.Wpf.ViewModels;

namespace GalreRex.Mail.Wpf.Models
{
    public class MailMessageAddressViewModelComparer : IComparer<MailMessageAddressViewModel>
    {
        private readonly string searchText;

        public MailMessageAddressViewModelComparer(string searchText)
        {
            this.searchText = searchText;
        }

        public int Compare(MailMessageAddressViewModel first, MailMessageAddressViewModel second)
        {
            try
            {
                // A null item or a null DisplayName counts as not matching; string.Compare then
                // places a null name before any non-null one.
                string firstText = first?.DisplayName;
                string secondText = second?.DisplayName;
                var firstStartsWith = firstText?.ToLower().StartsWith(searchText.ToLower()) ?? false;
                var secondStartsWith = secondText?.ToLower().StartsWith(searchText.ToLower()) ?? false;
                if (firstStartsWith && !secondStartsWith)
                {
                    return -1;
                }

                if (!firstStartsWith && secondStartsWith)
                {
                    return 1;
                }

                return string.Compare(firstText, secondText, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                // Any exception during the comparison, such as a null search text meeting a
                // non-null name, makes the first item sort after the second.
                return 1;
            }
        }
    }
}
