using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core
{
    public partial interface IApplication
    {
        /// <summary>
        /// Returns the display name for a bare email address, as opposed to the overload that takes
        /// an account.
        /// </summary>
        string GetMailDisplayName(string emailAddress);

        /// <summary>
        /// Reconfigures an existing account from the given configuration context.
        /// </summary>
        Task ReconfigureAccount(Account account, AccountConfigurationContext context);

        /// <summary>
        /// Moves an existing account to the Graph service, using the given configuration context.
        /// </summary>
        Task MigrateAccountToGraphAsync(Account account, AccountConfigurationContext context);

        /// <summary>
        /// Returns the temporary account's sub-account of the requested type.
        /// </summary>
        TAccount GetTempAccount<TAccount>() where TAccount : class, IAccount;

        /// <summary>
        /// Declines a counter proposal that the proposer sent for the given calendar event.
        /// </summary>
        void DeclineCounterProposal(Account account, ICalendarEvent iCalEvent, string proposer, string proposerDisplayName);

        (string bearer, string emailAddress) GetMailAccountInformation(Account account);

        /// <summary>
        /// Returns a display name from the specified account.
        /// </summary>
        string GetMailDisplayName(Account account);

        /// <summary>
        /// Returns the list of the senders that the user has marked as ignored.
        /// </summary>
        Storage.Interfaces.IIgnoredEmailAddresses GetIgnoredEmailAddresses();

        /// <summary>
        /// Adds ignored senders to the local ignored list and the server list
        /// </summary>
        void AddIgnoredEmailAddresses(IEnumerable<IEmailAddress> emailAddresses);

        /// <summary>
        /// Removes ignored senders from the local ignored list and the server list
        /// </summary>
        void RemoveIgnoredEmailAddresses(IEnumerable<IEmailAddress> emailAddresses);

        /// <summary>
        /// Returns the groups that match the input search criteria.
        /// </summary>
        IEnumerable<IAccountGroup> GetGroupsByName(string groupName);

        /// <summary>
        /// Returns the members of the group with the given Id.
        /// </summary>
        IEnumerable<IEmailAddress> GetGroupEmailAddresses(Account account, ulong groupId);

        /// <summary>
        /// Returns the group with the given Id.
        /// </summary>
        IAccountGroup GetGroupById(Account account, ulong groupId);

        /// <summary>
        /// Accepts the meeting invitation for the event id. The recurrence id picks the occurrence,
        /// and sendEmail controls whether a reply is mailed to the organizer.
        /// </summary>
        void AcceptInvitationByEventId(Account account, ulong eventId, long recurrenceId, bool sendEmail);

        /// <summary>
        /// Declines the meeting invitation. The parameters have the same meaning as for accepting
        /// it.
        /// </summary>
        void DeclineInvitationByEventId(Account account, ulong eventId, long recurrenceId, bool sendEmail);

        /// <summary>
        /// Tentatively accepts the meeting invitation. The parameters have the same meaning as for
        /// accepting it.
        /// </summary>
        void TentativeAcceptInvitationByEventId(Account account, ulong eventId, long recurrenceId, bool sendEmail);
    }
}
