/*
 * Holds one email address and its optional display name.
 */
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.Core
{
    public class EmailAddress : IEmailAddress
    {
        public string Address { get; set; }

        public string Name { get; set; }
    }
}
