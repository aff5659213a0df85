/*
 * Orders recipients so that those whose display name starts with the search text, ignoring case,
 * come first, with ordinal name order inside each of the two groups.
 */
namespace OfficeSuite.Mail.Wpf.Models
{
    using System;
    using System.Collections.Generic;

    using OfficeSuite.Organizer.Wpf.ViewModels;

    public class MailMessageAddressViewModelComparer : IComparer<RecipientViewModel>
    {
        private readonly string searchText;

        public MailMessageAddressViewModelComparer(string searchText)
        {
            this.searchText = searchText;
        }

        public int Compare(RecipientViewModel first, RecipientViewModel second)
        {
            try
            {
                string firstName = first?.DisplayName;
                string secondName = second?.DisplayName;
                // A null recipient or null display name counts as not matching; for search text
                // "an", "Anna" sorts before "Bob" and "Dan".
                bool firstStartsWith = firstName?.ToLower().StartsWith(searchText.ToLower()) ?? false;
                bool secondStartsWith = secondName?.ToLower().StartsWith(searchText.ToLower()) ?? false;

                if (firstStartsWith && !secondStartsWith)
                {
                    return -1;
                }
                if (!firstStartsWith && secondStartsWith)
                {
                    return 1;
                }
                // Both or neither match here, so plain ordinal order decides, with a null name
                // sorting before any string.
                return string.Compare(firstName, secondName, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                // Any exception, for instance from a null search text, yields 1, so the first item
                // sorts after the second.
                return 1;
            }
        }
    }
}
