/*
 * Orders email address view models for a search box. Entries whose display name starts with the
 * search text, ignoring case, sort first. Within each group, names sort by ordinal comparison.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Organizer.Wpf.Comparers
{
    public class EmailAddressViewModelComparer : IComparer<IEmailAddressViewModel>
    {
        private readonly string searchText;

        public EmailAddressViewModelComparer(string searchText)
        {
            this.searchText = searchText;
        }

        public int Compare(IEmailAddressViewModel first, IEmailAddressViewModel second)
        {
            try
            {
                string firstText = first?.DisplayName;
                string secondText = second?.DisplayName;

                // A null view model or display name counts as not matching.
                var firstStarts = firstText?.ToLower().StartsWith(searchText.ToLower()) ?? false;
                var secondStarts = secondText?.ToLower().StartsWith(searchText.ToLower()) ?? false;

                // Example with search text "an": "Anna" against "Bob" gives firstStarts true and
                // secondStarts false, so the result is -1.
                if (firstStarts && !secondStarts)
                {
                    return -1;
                }

                if (!firstStarts && secondStarts)
                {
                    return 1;
                }

                return string.Compare(firstText, secondText, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                // Any exception, such as a null searchText meeting a non-null name, returns 1,
                // placing first after second.
                return 1;
            }
        }
    }
}
