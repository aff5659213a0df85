using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using IApplication = OfficeSuite.Organizer.Core.IApplication;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Mail-side application surface: account access, meeting invitations, address book and the
    /// events raised for mail changes.
    /// </summary>
    public interface IMailApplication : IApplication, IApplicationState
    {
        /// <summary>
        /// Occurs when a certificate validation fails for a mail account operation.
        /// </summary>
        event EventHandler<CertificateValidationErrorEventArgs> MailAccountCertificateValidationError;

        /// <summary>
        /// Occurs when a mail account folder synchronization has completed.
        /// </summary>
        event EventHandler<MailAccountFolderSynchronizationCompletedEventArgs> MailFolderSynchronizationCompleted;

        /// <summary>
        /// Occurs when a mail account's sync finds unseen messages delivered since its previous one.
        /// </summary>
        event EventHandler<AccountUnseenMessagesCreatedEventArgs> UnseenMessagesCreated;
        /// <summary>
        /// Activity updates are reported through this event.
        /// </summary>
        event EventHandler<ActivityInfo> ActivityEvent;

        /// <summary>
        /// Gets the service that handles the composition of new messages and replies.
        /// </summary>
        IMailCompositionService MailComposition { get; }

        /// <summary>
        /// Gets the accounts that need to be migrated.
        /// </summary>
        IEnumerable<Account> AccountsToMigrate { get; }

        /// <summary>
        /// Maps a generic Account to its mail-specific account object.
        /// </summary>
        IMailAccount GetMailAccount(Account account);

        /// <summary>
        /// Returns every event matching the invitation uid, which can be several for a recurring
        /// series.
        /// </summary>
        IEnumerable<ICalendarEvent> GetMeetingInformation(
            Account account,
            string invitationUid,
            string accountEmailAddress);

        /// <summary>
        /// The recurrence id picks one occurrence out of the series identified by the invitation
        /// uid.
        /// </summary>
        ICalendarEvent GetMeetingInformation(
            Account account,
            string invitationUid,
            long recurrenceId,
            string accountEmailAddress);

        /// <summary>
        /// Looks up an occurrence by stored event id rather than by invitation uid.
        /// </summary>
        ICalendarEvent GetMeetingInformation(
            Account account,
            ulong eventId,
            long recurrenceId);

        /// <summary>
        /// Applies a counter proposal by moving the occurrence to the proposed start and end for
        /// the given attendees.
        /// </summary>
        void AcceptCounter(
            Account account,
            string invitationUid,
            long recurrenceId,
            DateTime newStartDate,
            DateTime newEndDate,
            IEnumerable<IAttendee> attendees,
            string accountEmailAddress);

        /// <summary>
        /// Raised when a meeting is created through mail handling.
        /// </summary>
        event EventHandler<MeetingCreatedAction> MeetingCreated;
        event EventHandler<MeetingUpdatedAction> MeetingUpdated;
        event EventHandler<MeetingDeletedAction> MeetingDeleted;

        #region Address book
        /// <summary>
        /// Saves the auto created email addresses from a desired message to your address book.
        /// </summary>
        /// <param name="account">The account that the message belongs to.</param>
        /// <param name="messageIds">The id of the message whose email addresses that need to be saved to the address book.</param>
        void SaveMailAddressesToAddressBook(Account account, IEnumerable<ulong> messageIds);
        #endregion

        #region Message flagging
        /// <summary>
        /// Raised after RaiseMessageFlagChanged reports a change to a message's flags.
        /// </summary>
        event EventHandler<AccountMessageFlagsChangedEventArgs> MessageFlagsChanged;

        /// <summary>
        /// The modifiedFlagsBits value is a bit mask marking which flags changed, so listeners can
        /// tell changed flags from unchanged ones.
        /// </summary>
        void RaiseMessageFlagChanged(Account account, ulong messageId, MailMessageFlags flags, int modifiedFlagsBits, ClientFlags clientFlags);
        #endregion

        #region Quota
        /// <summary>
        /// Occurs when the STORAGE quota of a mail account has been updated.
        /// </summary>
        event EventHandler<MailAccountQuotaUpdated> MailQuotaUpdated;
        #endregion

        #region Message sent
        /// <summary>
        /// Occurs when a message has been sent.
        /// </summary>
        event EventHandler<AccountMessageSentEventArgs> MessageSent; 
        #endregion

        #region Added messages handling
        /// <summary>
        /// Occurs when the mail messages of an account have been updated.
        /// </summary>
        event EventHandler<AcountMailMessagesUpdated> MailMessagesUpdated;
        #endregion

        #region Message rebuilding
        /// <summary>
        /// Occurs when the metadata of all mail messages of a mail account have been rebuilt.
        /// </summary>
        event EventHandler<MailMessagesRebuilt> MailMessagesRebuilt;
        #endregion
    }
}
