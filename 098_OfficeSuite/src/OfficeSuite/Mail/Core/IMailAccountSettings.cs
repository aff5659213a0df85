using System;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Per-account settings; the date values are kept in UTC, as the names ending in UTC indicate.
    /// </summary>
    public interface IMailAccountSettings
    {
        bool SaveDraftsOn { get; set; }

        /// <summary>
        /// Used alongside SaveDraftsOn as the interval in minutes between automatic draft saves.
        /// </summary>
        int SaveDraftsMinutes { get; set; }

        DateTime LastSyncDateUTC { get; set; }

        bool AppendToSentFolder { get; set; }

        DateTime AccountCreatedDateUTC { get; set; }

        /// <summary>
        /// Signature ids are kept separately for new messages, replies and forwards, so each can
        /// use a different signature.
        /// </summary>
        ulong NewMailMessageSignatureId {  get; set; }

        ulong ReplyMessageSignatureId { get; set; }

        ulong ForwardMessageSignatureId { get; set; }

        string MailAddress { get; set; }

        string ReplyToAddress { get; set; }

        /// <summary>
        /// Gets or sets the date time when the last synchronization before resynchronization occured, in Coordinated Universal Time (UTC).
        /// </summary>
        DateTime LastSyncDateBeforeResynchronizationUTC { get; set; }
    }
}
