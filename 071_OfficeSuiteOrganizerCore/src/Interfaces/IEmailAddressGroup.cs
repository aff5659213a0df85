using OfficeSuite.Organizer.Common.Data;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Represents a member of a group from an email account.
    /// </summary>
    public interface IEmailAddressGroup : IEmailAddress
    {
        /// <summary>
        /// The account from which the email address is a member of a group.
        /// </summary>
        Account Account { get; }

        /// <summary>
        /// The id of the group from which the email address is a member.
        /// </summary>
        ulong GroupId { get; }
    }
}
