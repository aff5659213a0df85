/*
 * Holds the editable state of a mail message being composed: six address lists, the body and
 * header values, and three lists of parts (attachments, inline attachments and static bodies).
 * Address edits go through FindCollection, which maps an address type to its list, and group
 * references share those lists with plain addresses. Most attachment methods create a part through
 * mailApplication.MailComposition, fill or load it on a worker thread, wrap it in a
 * MailCompositionPart and append it to the matching list. Inline parts built from raw bytes get a
 * generated content id, recorded under a caller's hash so FindInlineAttachment can find them
 * later. DeepCloneMailMessageComposition turns the current state into a read-only snapshot and
 * expands group references on the way.
 */
using System.IO;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using MimeKit.IO;

namespace OfficeSuite.Mail.Core.MailComposition
{
    /// <summary>
    /// Serves as both the editable composition and the read-only ICompositionMailMessage view.
    /// Every method that changes an address list or a part list calls dispatcher.VerifyAccess
    /// first.
    /// </summary>
    class MailMessageComposition : IMailMessageComposition, ICompositionMailMessage
    {
        /// <summary>
        /// Only its Id is read, and that Id is passed to every part-creation call as the owning
        /// message.
        /// </summary>
        private readonly AccountItem newMessage;
        private readonly IDispatcher dispatcher;
        private readonly ILogger logger;
        private readonly IMailApplication mailApplication;
        private readonly IMailGroupExpander mailGroupExpander;
        private readonly object syncRoot = new();

        /// <summary>
        /// Maps a caller-supplied hash to the content id generated for that inline part in
        /// AddInlineAttachmentAsyncCore. FindInlineAttachment reads it back.
        /// </summary>
        private readonly Dictionary<uint, string> cidHash = [];

        private List<MailCompositionPart> inlineAttachments = [];
        private List<MailCompositionPart> attachments = [];
        /// <summary>
        /// There is one list per address type, selected by FindCollection. Each list may hold plain
        /// MailMessageAddress entries and MailMessageAddressGroupReference entries side by side.
        /// </summary>
        private List<MailMessageAddress> from = [];
        private List<MailMessageAddress> sender = [];
        private List<MailMessageAddress> to = [];
        private List<MailMessageAddress> cc = [];
        private List<MailMessageAddress> bcc = [];
        private List<MailMessageAddress> replyTo = [];
        private readonly Dictionary<string, string> additionalHeaders = [];
        /// <summary>
        /// Filled only through AddStaticBodiesAsync, and copied into the snapshot like the
        /// attachment lists.
        /// </summary>
        private List<MailCompositionPart> staticBodies = [];

        public MailMessageComposition(AccountItem newMessage, IDispatcher dispatcher, ILogger logger, IMailApplication mailApplication, IMailGroupExpander mailGroupExpander)
        {
            dispatcher.VerifyAccess();

            // Only Importance gets a value here; the other settable properties keep their type
            // defaults until a caller sets them.
            Importance = MailImportance.Normal;

            this.newMessage = newMessage;
            this.dispatcher = dispatcher;
            this.logger = logger;
            this.mailApplication = mailApplication;
            this.mailGroupExpander = mailGroupExpander;
        }

        #region IMailMessageComposition implementation

        #region IMailMessageCompositionAddress implementation

        /// <summary>
        /// Appends to the end of the list for the given type. InsertAddress and RemoveAddress use
        /// the same lookup, and Remove returns false when no equal entry is present.
        /// </summary>
        public void AddAddress(MailMessageAddress address, MailMessageSummaryAddressTypes type)
        {
            dispatcher.VerifyAccess();
            FindCollection(type).Add(address);
        }

        public void InsertAddress(int index, MailMessageAddress address, MailMessageSummaryAddressTypes type)
        {
            dispatcher.VerifyAccess();
            FindCollection(type).Insert(index, address);
        }

        public bool RemoveAddress(MailMessageAddress address, MailMessageSummaryAddressTypes type)
        {
            dispatcher.VerifyAccess();
            return FindCollection(type).Remove(address);
        }

        public void ClearAddresses(MailMessageSummaryAddressTypes type)
        {
            dispatcher.VerifyAccess();
            FindCollection(type).Clear();
        }

        /// <summary>
        /// Group references go into the same per-type list as plain addresses. So From, To and the
        /// other getters return them mixed, and ExpandAddressGroupReferences tells them apart by
        /// runtime type.
        /// </summary>
        public void AddAddressGroupReference(MailMessageAddressGroupReference addressGroupRef, MailMessageSummaryAddressTypes type)
        {
            dispatcher.VerifyAccess();
            FindCollection(type).Add(addressGroupRef);
        }

        public void InsertAddressGroupReference(int index, MailMessageAddressGroupReference addressGroupRef, MailMessageSummaryAddressTypes type)
        {
            dispatcher.VerifyAccess();
            FindCollection(type).Insert(index, addressGroupRef);
        }

        public bool RemoveAddressGroupReference(MailMessageAddressGroupReference addressGroupRef, MailMessageSummaryAddressTypes type)
        {
            dispatcher.VerifyAccess();
            return FindCollection(type).Remove(addressGroupRef);
        }

        /// <summary>
        /// Compares the value against the six known types in turn and returns the matching backing
        /// list itself, so callers change it in place. Any other value throws
        /// NotSupportedException.
        /// </summary>
        private List<MailMessageAddress> FindCollection(MailMessageSummaryAddressTypes type)
        {
            if (type == MailMessageSummaryAddressTypes.From)
            {
                return from;
            }
            else if (type == MailMessageSummaryAddressTypes.Sender)
            {
                return sender;
            }
            else if (type == MailMessageSummaryAddressTypes.To)
            {
                return to;
            }
            else if (type == MailMessageSummaryAddressTypes.Cc)
            {
                return cc;
            }
            else if (type == MailMessageSummaryAddressTypes.Bcc)
            {
                return bcc;
            }
            else if (type == MailMessageSummaryAddressTypes.ReplyTo)
            {
                return replyTo;
            }
            else
            {
                throw new NotSupportedException();
            }
        }
        #endregion 

        #region IMailMessageComposition

        /// <summary>
        /// Returns the backing list typed as IEnumerable, so callers see later additions and
        /// removals.
        /// </summary>
        public IEnumerable<MailCompositionPart> InlineAttachments
        {
            get
            {
                dispatcher.VerifyAccess();
                return inlineAttachments;
            }
        }

        public IEnumerable<MailCompositionPart> Attachments
        {
            get
            {
                dispatcher.VerifyAccess();
                return attachments;
            }
        }

        public string? Body { get; set; }

        public string MessageId { get; set; }

        public string? Subject { get; set; }

        public MailImportance Importance { get; set; }

        public string? InReplyTo { get; set; }

        public IEnumerable<string> References { get; set; }

        public MailComposeType ComposeType { get; set; }
        /// <summary>
        /// These getters return the live lists, group references included.
        /// </summary>
        public IEnumerable<MailMessageAddress> From { get { return from; } }
        public IEnumerable<MailMessageAddress> Sender { get { return sender; } }
        public IEnumerable<MailMessageAddress> To { get { return to; } }
        public IEnumerable<MailMessageAddress> Cc { get { return cc; } }
        public IEnumerable<MailMessageAddress> Bcc { get { return bcc; } }
        public IEnumerable<MailMessageAddress> ReplyTo { get { return replyTo; } }

        /// <summary>
        /// Enumerable.Union yields the From entries first, then each later list in order, and drops
        /// any entry equal to one already yielded. For example, an address present in both To and
        /// Cc appears once. Equality is whatever MailMessageAddress defines.
        /// </summary>
        public IEnumerable<MailMessageAddress> Addresses => From.Union(Sender).Union(To).Union(Cc).Union(Bcc).Union(ReplyTo);

        public IReadOnlyDictionary<string, string> AdditionalHeaders => additionalHeaders;

        public IEnumerable<MailCompositionPart> StaticBodies => staticBodies;

        #endregion

        /// <summary>
        /// Resolves the hash in two steps: cidHash gives the content id, then the first inline
        /// attachment with that ContentId is returned. The result is null when the hash was never
        /// registered or when the matching part is no longer in inlineAttachments.
        /// </summary>
        public MailCompositionPart? FindInlineAttachment(uint hash)
        {
            dispatcher.VerifyAccess();

            MailCompositionPart? inlineAttachment = null;

            if (cidHash.ContainsKey(hash))
            {
                var cid = cidHash[hash];
                var tempAccount = mailApplication.GetTempAccount<IMailAccount>();
                inlineAttachment = inlineAttachments.FirstOrDefault(att => att.ContentId == cid);
            }

            return inlineAttachment;
        }

        /// <summary>
        /// Creates the RFC 822 part record first. On a worker thread it then opens the source
        /// message's MIME stream and saves that content into the part. The stream is read for its
        /// length after the save and is disposed in finally, even when the save throws.
        /// </summary>
        public async Task<MailCompositionPart?> AddRfc822AttachmentAsync(AccountItem sourceAccountMessage)
        {
            dispatcher.VerifyAccess();

            Stream? messageStream = null;

            try
            {
                var sourceMailAccount = mailApplication.GetAccount<IMailAccount>(sourceAccountMessage.Account);
                var messagePart = mailApplication.MailComposition.CreateRfc822MessagePart(sourceMailAccount, sourceAccountMessage.Id, newMessage.Id);

                await Task.Run(() =>
                {
                    messageStream = sourceMailAccount.MailMessages.GetMimeMessageStream((ulong)sourceAccountMessage.Id);
                    mailApplication.MailComposition.SaveAttachmentContent(messagePart, messageStream);
                });

                messagePart.ContentLength = (int)(messageStream?.Length);
                // The new part is tied to mailApplication.TempAccount rather than to the source
                // account, and it asks for no base64 size recalculation.
                var attachment = CreateMailAttachment(messagePart, mailApplication.TempAccount, false);
                attachments.Add(attachment);
                return attachment;
            }
            finally
            {
                messageStream?.Dispose();
            }
        }
        /// <summary>
        /// Adds an already built part without registering a content id, so FindInlineAttachment
        /// cannot reach it by hash.
        /// </summary>
        public void AddInlineAttachment(MailCompositionPart mailAttachment)
        {
            dispatcher.VerifyAccess();
            inlineAttachments.Add(mailAttachment);
        }

        private MailCompositionPart CreateMailAttachment(MailMessagePart messagePart, Account account, bool recalculateBase64Size)
        {
            return new MailCompositionPart(account, messagePart, recalculateBase64Size);
        }

        /// <summary>
        /// Follows the same flow as AddRfc822AttachmentAsync, but the content comes from a file
        /// opened read-only with FileShare.ReadWrite, so a file another process holds open for
        /// writing can still be read. FileMode.Open throws when the file does not exist.
        /// </summary>
        public async Task<MailCompositionPart?> AddAttachmentAsync(FileInfo fileInfo)
        {
            dispatcher.VerifyAccess();

            Stream? fileStream = null;

            try
            {
                var messagePart = mailApplication.MailComposition.CreateAttachmentMessagePart(fileInfo, newMessage.Id);

                await Task.Run(() =>
                {
                    fileStream = File.Open(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    mailApplication.MailComposition.SaveAttachmentContent(messagePart, fileStream);
                });

                messagePart.ContentLength = (int)(fileStream?.Length);
                var attachment = CreateMailAttachment(messagePart, mailApplication.TempAccount, false);
                attachments.Add(attachment);
                return attachment;
            }
            finally
            {
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// Forwards to the async core, which runs the access check before its first await.
        /// </summary>
        public Task<MailCompositionPart?> AddInlineAttachmentAsync(byte[] input, long offset, MailMessagePartFormat dataFormat, uint hash)
        {
            return AddInlineAttachmentAsyncCore(input, offset, dataFormat, hash);
        }

        private async Task<MailCompositionPart?> AddInlineAttachmentAsyncCore(byte[] input, long offset, MailMessagePartFormat dataFormat, uint hash)
        {
            dispatcher.VerifyAccess();

            string cid = null;
            MailMessagePart messagePart = null;

            MailCompositionPart? attachment = null;

            // The content id is generated and registered under the hash before any part is
            // created. A hash that is already registered makes Dictionary.Add throw here, so no
            // part is made for it.
            cid = SafeMessageId.Generate();
            cidHash.Add(hash, cid);

            messagePart = await Task.Run(() =>
            {
                // dataFormat supplies both the MIME type and subtype for the part and the content
                // encoding that SaveInlineContent applies.
                var part = (mailApplication.MailComposition.CreateInlineMessagePart(newMessage.Id, cid, dataFormat.MimeType, dataFormat.MimeSubType));
                // BoundStream exposes input from offset up to input.Length. For example, with a
                // 100-byte array and offset 20, the last 80 bytes are saved. Because leaveOpen is
                // false, disposing the bound stream also disposes the MemoryStream.
                using (var boundStream = new BoundStream(new MemoryStream(input), offset, input.Length, leaveOpen: false))
                {
                    mailApplication.MailComposition.SaveInlineContent(part, boundStream, dataFormat.ContentEncoding);
                }
                return part;
            });
            // The part is wrapped and appended only after the worker task completes, so
            // inlineAttachments is changed after the await and not inside Task.Run.
            attachment = CreateMailAttachment(messagePart, mailApplication.TempAccount, false);
            inlineAttachments.Add(attachment);

            return attachment;
        }

        public void AddAttachment(MailCompositionPart mailAttachment)
        {
            dispatcher.VerifyAccess();
            attachments.Add(mailAttachment);
        }

        /// <summary>
        /// Tries both lists, so the caller need not know whether the part was inline. A part found
        /// in neither list is ignored.
        /// </summary>
        public void RemoveAttachment(MailCompositionPart mailAttachment)
        {
            dispatcher.VerifyAccess();
            inlineAttachments.Remove(mailAttachment);
            attachments.Remove(mailAttachment);
        }

        /// <summary>
        /// Lazily rewrites an address list for the snapshot, one output per input and in the same
        /// order. Each group reference becomes a MailMessageAddressGroup that holds the addresses
        /// returned by mailGroupExpander. Every other entry becomes a new MailMessageAddress with
        /// the same address and name.
        /// </summary>
        private IEnumerable<MailMessageAddress> ExpandAddressGroupReferences(IEnumerable<MailMessageAddress> addresses)
        {
            foreach (var address in addresses)
            {
                if (address is MailMessageAddressGroupReference mailAddressGroupRef)
                {
                    IEnumerable<MailMessageAddress> groupedAddresses = mailGroupExpander.ExpandGroup(mailAddressGroupRef);
                    yield return new MailMessageAddressGroup(address.Name, groupedAddresses);
                }
                else
                {
                    yield return new MailMessageAddress(address.Address, address.Name);
                }
            }
        }

        /// <summary>
        /// Each new List constructor enumerates the lazy expansion at once, so group membership is
        /// resolved when the clone is taken. The part lists and the headers are copied into new
        /// containers, so later adds and removes on this composition do not show in the snapshot.
        /// References is passed as the same object.
        /// </summary>
        public ICompositionMailMessage DeepCloneMailMessageComposition()
        {
            dispatcher.VerifyAccess();

            var cloneMailMessage = new ImmutableMailMessageComposition(Body, MessageId,
                                                            Subject, Importance, InReplyTo,
                                                            References, ComposeType,
                                                            new List<MailMessageAddress>(ExpandAddressGroupReferences(From)),
                                                            new List<MailMessageAddress>(ExpandAddressGroupReferences(Sender)),
                                                            new List<MailMessageAddress>(ExpandAddressGroupReferences(To)),
                                                            new List<MailMessageAddress>(ExpandAddressGroupReferences(Cc)),
                                                            new List<MailMessageAddress>(ExpandAddressGroupReferences(Bcc)),
                                                            new List<MailMessageAddress>(ExpandAddressGroupReferences(ReplyTo)),
                                                            new List<MailCompositionPart>(this.StaticBodies),
                                                            new List<MailCompositionPart>(InlineAttachments),
                                                            new List<MailCompositionPart>(Attachments),
                                                            new Dictionary<string, string>(additionalHeaders));

            return cloneMailMessage;
        }

        /// <summary>
        /// Read-only result of DeepCloneMailMessageComposition, with every property get-only and
        /// set once from the constructor. Addresses is recomputed from the stored lists on each
        /// read, using the same Union rules as the editable class.
        /// </summary>
        private class ImmutableMailMessageComposition : ICompositionMailMessage
        {
            public ImmutableMailMessageComposition(string body, 
                                                   string messageId, 
                                                   string subject,
                                                   MailImportance importance, 
                                                   string inReplyTo,
                                                   IEnumerable<string> references,
                                                   MailComposeType composeType,
                                                   IEnumerable<MailMessageAddress> from,
                                                   IEnumerable<MailMessageAddress> sender,
                                                   IEnumerable<MailMessageAddress> to, 
                                                   IEnumerable<MailMessageAddress> cc, 
                                                   IEnumerable<MailMessageAddress> bcc, 
                                                   IEnumerable<MailMessageAddress> replyTo,
                                                   IEnumerable<MailCompositionPart> staticBodies,
                                                   IEnumerable<MailCompositionPart> inlineAttachments, 
                                                   IEnumerable<MailCompositionPart> attachments,
                                                   IReadOnlyDictionary<string, string> additionalHeaders)
            {
                Body = body;
                MessageId = messageId;
                Subject = subject;
                Importance = importance;
                InReplyTo = inReplyTo;
                References = references;
                ComposeType = composeType;
                From = from;
                Sender = sender;
                To = to;
                Cc = cc;
                Bcc = bcc;
                ReplyTo = replyTo;
                StaticBodies = staticBodies;
                InlineAttachments = inlineAttachments;
                Attachments = attachments; 
                AdditionalHeaders = additionalHeaders;
            }

            public string Body { get; }

            public string MessageId { get; }

            public string Subject { get; }

            public MailImportance Importance { get; }

            public string? InReplyTo { get; }

            public IEnumerable<string> References { get; }
            public MailComposeType ComposeType { get; }
            public IEnumerable<MailMessageAddress> From { get; }
            public IEnumerable<MailMessageAddress> Sender { get; }
            public IEnumerable<MailMessageAddress> To { get; }
            public IEnumerable<MailMessageAddress> Cc { get; }
            public IEnumerable<MailMessageAddress> Bcc { get; }
            public IEnumerable<MailMessageAddress> ReplyTo { get; }

            public IReadOnlyDictionary<string, string> AdditionalHeaders { get; }
            public IEnumerable<MailMessageAddress> Addresses => From.Union(Sender).Union(To).Union(Cc).Union(Bcc).Union(ReplyTo);

            public IEnumerable<MailCompositionPart> StaticBodies { get; }

            public IEnumerable<MailCompositionPart> InlineAttachments { get; }

            public IEnumerable<MailCompositionPart> Attachments { get; }
        }

        /// <summary>
        /// The three public loaders differ only in the target list. Each loads an existing part by
        /// id from its account and asks for base64 size recalculation.
        /// </summary>
        public Task<MailCompositionPart?> AddAttachmentAsync(AccountMessagePartId accountMessagePartId)
        {
            dispatcher.VerifyAccess();
            return AddCompositionPartAsync(accountMessagePartId, attachments, true);
        }

        public Task<MailCompositionPart?> AddInlineAttachmentAsync(AccountMessagePartId accountMessagePartId)
        {
            dispatcher.VerifyAccess();
            return AddCompositionPartAsync(accountMessagePartId, inlineAttachments, true);
        }

        public Task<MailCompositionPart?> AddStaticBodiesAsync(AccountMessagePartId accountMessagePartId)
        {
            dispatcher.VerifyAccess();
            return AddCompositionPartAsync(accountMessagePartId, staticBodies, true);
        }

        /// <summary>
        /// Returns null and adds nothing when the account is not found or when GetMessagePart
        /// returns null. The lookup runs on a worker thread. The part is wrapped with the source
        /// account, not TempAccount, and is appended to container after the await.
        /// </summary>
        private async Task<MailCompositionPart?> AddCompositionPartAsync(AccountMessagePartId accountMessagePartId, ICollection<MailCompositionPart> container,  bool recalculateBase64Size)
        {
            dispatcher.VerifyAccess();

            MailCompositionPart? attachment = null;
            var mailAccount = mailApplication.GetAccount<IMailAccount>(accountMessagePartId.Account);
            if (mailAccount != null)
            {
                MailMessagePart? messagePart = await Task.Run(() => mailAccount.MessageParts.GetMessagePart(accountMessagePartId.MessagePartId));
                if (messagePart != null)
                {
                    attachment = CreateMailAttachment(messagePart, accountMessagePartId.Account, recalculateBase64Size);
                    container.Add(attachment);
                }
            }
            return attachment;
        }

        /// <summary>
        /// Indexer assignment replaces the value of an existing key instead of throwing, so the
        /// last call for a header wins. The default comparer is case-sensitive, so "Subject" and
        /// "subject" are separate keys.
        /// </summary>
        public void AddAdditionalHeader(string key, string value) => this.additionalHeaders[key] = value;

        #endregion
    }
}
