using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Mail-side account: the mail address it sends and receives as, its kind of mail server, and the services over
    /// its store that the Organizer reads messages, parts and addresses through.
    /// </summary>
    public interface IMailAccount : IAccount
    {
        string MailAddress { get; }

        MailAccountType MailAccountType { get; }

        /// <summary>
        /// The account's own mail settings (reply-to address, sent-folder copy, signatures …).
        /// </summary>
        IMailAccountSettings Settings { get; }

        IMailMessageLoader MailMessageLoader { get; }

        IMailMessageDataService MailMessages { get; }

        new IFolderDataService Folders { get; }

        IMessagePartDataService MessageParts { get; }

        IMailAddressDataService MailAddresses { get; }

        IMailMetadataService Metadata { get; }

        ITranslationDataService Translations { get; }

        event System.EventHandler<Messages.MailFolderSynchronizationCompleted> FolderSynchronizationCompleted;

        /// <summary>
        /// The unseen messages that a folder's sync found delivered since its previous one.
        /// </summary>
        event System.EventHandler<Messages.AccountUnseenMessagesCreatedEventArgs> UnseenMessagesCreated;

        /// <summary>
        /// The account's message summaries as its store adds, changes and removes them, raised once the write's lock is
        /// released.
        /// </summary>
        event System.EventHandler<Messages.MailMessagesCreated> MailMessagesCreated;

        event System.EventHandler<MailMessagesModifications> MailMessagesUpdated;

        event System.EventHandler<Messages.MailMessagesDeleted> MailMessagesDeleted;

        event System.EventHandler<Messages.MailMessagesIndexed> MailMessagesIndexed;

        event System.EventHandler<Messages.MailMessagesRebuilt> MailMessagesRebuilt;

        /// <summary>
        /// The conversation threads of the account's messages, and their merges and deletions as the thread processor
        /// raises them.
        /// </summary>
        IMailMessageThreadService MailMessageThreadService { get; }

        event System.EventHandler<Storage.Events.ThreadsMergedEventArgs> ThreadsMerged;

        event System.EventHandler<Services.ThreadMessagesDeletedEventArgs> ThreadMessageDeleted;

        /// <summary>
        /// The servers and credentials that the account's stored settings hold, read and written in place.
        /// </summary>
        string IncomingServerAddress { get; set; }

        int IncomingServerPort { get; set; }

        MailSecureSocketOptions IncomingSecureConnection { get; set; }

        bool IncomingRequiresAuthentication { get; set; }

        string IncomingUsername { get; set; }

        string IncomingPassword { get; set; }

        MailSecureSocketOptions OutgoingSecureConnection { get; set; }

        bool OutgoingRequiresAuthentication { get; set; }

        string OutgoingUsername { get; set; }

        string OutgoingPassword { get; set; }

        ICertificatesSettingsHelper CertificatesSettingsHelper { get; }

        System.Threading.Tasks.Task<string> GetOAuthAccessTokenAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Keeps a new sign-in of an OAuth account (the change-login dialog's), as the calendar account's does.
        /// </summary>
        void UpdateOAuthCredentials(string username, OfficeSuite.OAuth2.OAuthResult oAuthResult);

        IEnumerable<MailAddress> SearchMailAddresses(string searchText);

        /// <summary>
        /// The addresses that the account's mail server finds for the text.
        /// </summary>
        System.Threading.Tasks.Task<IEnumerable<MailAddress>> FindMailAddressesRemoteAsync(string searchText, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task DownloadMessagePartContentAsync(ulong messagePartId, Organizer.Core.Enums.ExecutionPriority executionPriority);

        System.Threading.Tasks.Task ExecuteCommandsQueueAsync(Organizer.Core.Enums.ExecutionPriority executionPriority = Organizer.Core.Enums.ExecutionPriority.Foreground, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task OpenFolder(ulong folderId);

        System.Threading.Tasks.Task OpenInbox();

        System.Threading.Tasks.Task SendOutboxMessages();

        /// <summary>
        /// The mailbox's storage use and limit as the server last reported them (UpdateQuota); null until then.
        /// </summary>
        Quota Quota { get; }

        System.Threading.Tasks.Task UpdateQuota();

        System.Threading.Tasks.Task DownloadMessageAsync(ulong folderId, ulong messageId, string filePath, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Sets or clears the flags of the messages in the store, then writes their folders' changes to the server.
        /// </summary>
        System.Threading.Tasks.Task ModifyFlags(IEnumerable<IMailMessageSummaryLight> messages, MailMessageFlags flags, Organizer.Common.Enums.FlagOperation operation);

        /// <summary>
        /// Records on the invitation messages that they were answered (accepted, or tentatively when tentative is true);
        /// the calendar's answer goes through the application.
        /// </summary>
        System.Threading.Tasks.Task AcceptInvitation(IEnumerable<IMailMessageSummaryLight> messages, bool tentative);

        System.Threading.Tasks.Task DeclineInvitation(IEnumerable<IMailMessageSummaryLight> messages);

        System.Threading.Tasks.Task SyncFolderClientToServerAsync(ulong folderId, Organizer.Core.Enums.ExecutionPriority executionPriority, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task SyncDirtyFoldersClientToServerAsync(Organizer.Core.Enums.ExecutionPriority executionPriority, System.Threading.CancellationToken cancellationToken = default);
    }
}
