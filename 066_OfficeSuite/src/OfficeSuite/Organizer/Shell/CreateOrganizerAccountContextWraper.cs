/*
 * Bundles up to three account-creation contexts (base, mail and calendar) and exposes the non-null
 * ones as a dictionary keyed by each context's own account type.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;

using System.Collections.Generic;

namespace OfficeSuite.Organizer.Shell
{
    public class CreateOrganizerAccountContextWraper
    {
        public CreateAccountContext BaseContext { get; set; }

        public CreateMailAccountContext MailContext { get; set; }

        public CreateCalendarAccountContext CalendarContext { get; set; }

        /// <summary>
        /// Builds a new dictionary on every read, so edits to the returned map are not kept, and
        /// later context changes appear on the next read.
        /// </summary>
        public Dictionary<AccountType, IAccountConfigurationContext> ContextMappings
        {
            get
            {
                var mappings = new Dictionary<AccountType, IAccountConfigurationContext>();

                if (BaseContext != null)
                {
                    // Add throws ArgumentException if two set contexts report the same
                    // AccountType.
                    mappings.Add(BaseContext.AccountType, BaseContext);
                }

                if (MailContext != null)
                {
                    mappings.Add(MailContext.AccountType, MailContext);
                }

                if (CalendarContext != null)
                {
                    mappings.Add(CalendarContext.AccountType, CalendarContext);
                }

                return mappings;
            }
        }
    }
}
