/*
 * Builds two lookup sets from the ignored-address entries, one of emails and one of display names,
 * and answers membership questions against them. Duplicates collapse, and matching uses the
 * default string comparison, so it is case-sensitive.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Organizer.Storage.Cache
{
    public class IgnoredEmailAddresses : IIgnoredEmailAddresses
    {
        private readonly HashSet<string> emailAddresses = [];
        private readonly HashSet<string> displayNames = [];

        public IgnoredEmailAddresses(IEnumerable<IgnoredEmailAddress> ignoredEmailAddresses)
        {
            foreach (var ignoredEmailAddress in ignoredEmailAddresses)
            {
                emailAddresses.Add(ignoredEmailAddress.Email!);
                displayNames.Add(ignoredEmailAddress.DisplayName!);
            }
        }

        public bool Contains(string emailAddress)
        {
            return emailAddresses.Contains(emailAddress);
        }

        public bool Contains(string displayName, string emailAddress)
        {
            // The name and the email are looked up in separate sets, so a name from one entry and
            // an email from another still count as a match.
            return displayNames.Contains(displayName) && Contains(emailAddress);
        }
    }
}
