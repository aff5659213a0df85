/*
 * Stands for an address group, tied to an account and identified by a numeric group id.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.Core
{
    public class EmailAddressGroup : EmailAddress, IEmailAddressGroup
    {
        public Account Account { get; set; }

        public ulong GroupId { get; set; }
    }
}
