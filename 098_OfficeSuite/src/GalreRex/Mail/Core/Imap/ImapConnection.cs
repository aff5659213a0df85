namespace OfficeSuite.Mail.Core.Imap
{
    using MailKit;
    using MailKit.Net.Imap;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;

    /// <summary>
    /// The account's IMAP connection: its folders are RemoteFolders, which follow the server's changes while open.
    /// </summary>
    public class ImapConnection : ImapConnectionBase
    {
        public ImapConnection(ILogger logger, IGlobalSettings settings, IAccountSettingsService accountSettingsService)
            : base(logger, settings, accountSettingsService)
        {
        }

        /// <summary>
        /// The folder that the last server-to-client synchronization left open.
        /// </summary>
        public IMailFolder CurrentlyOpenedAndSyncedFolder { get; set; }

        protected override ImapFolder CreateImapFolder(ImapFolderConstructorArgs args)
        {
            return new RemoteFolder(Logger, args);
        }
    }
}
