/*
 * Loads message data for a compose window that may be based on an existing message. When a source
 * message id and an account are both given and the application resolves a mail account for them,
 * that account's loader is used and requests go to the source id. Otherwise reads go through the
 * temp loader. Part loads fall back to the temp loader with the caller's id whenever the source
 * lookup does not return the part.
 */
using GalreRex.Mail.Core;
using GalreRex.Organizer.Storage.Entities;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GalreRex.Mail.Storage.Entities;

namespace GalreRex.Mail.Wpf.Core
{
    public class MailCompositionMessageLoader : IMailMessageLoader
    {
        private readonly int? sourceMessageId;

        private readonly Account sourceAccount;

        private readonly IMailApplication application;

        private readonly IMailMessageLoader mailMessageLoader;

        private readonly ITempMailMessageLoader tempMailMessageLoader;

        public MailCompositionMessageLoader(int? sourceMessageId, Account sourceAccount, IMailApplication application, ITempMailMessageLoader tempMailMessageLoader)
        {
            this.sourceMessageId = sourceMessageId;
            this.sourceAccount = sourceAccount;
            this.application = application;
            this.tempMailMessageLoader = tempMailMessageLoader;

            // mailMessageLoader is assigned only here and only when a source id exists, so a
            // non-null loader implies that sourceMessageId has a value.
            if (sourceMessageId.HasValue && sourceAccount != null)
            {
                var mailAccount = this.application.GetMailAccount(sourceAccount);

                if (mailAccount != null)
                {
                    this.mailMessageLoader = mailAccount.MailMessageLoader;
                }
            }
        }

        public async Task<MailMessageSummary> LoadAsync(int messageId, CancellationToken cancellationToken = default)
        {
            MailMessageSummary loadedMessage;
            // With a source id the messageId argument is ignored; with source 42 and argument 7,
            // message 42 is loaded.
            if (this.sourceMessageId != null)
            {
                if (this.mailMessageLoader != null)
                {
                    loadedMessage = await (this.mailMessageLoader?.LoadAsync(this.sourceMessageId.Value, cancellationToken));
                }
                else
                {
                    // Without a resolved account loader the source message is read through
                    // the temp loader.
                    loadedMessage = await (this.tempMailMessageLoader?.LoadAsync(this.sourceMessageId.Value, cancellationToken));
                }
            }
            else
            {
                // Without a source id, the caller's id is read from the temp loader.
                loadedMessage = await (this.tempMailMessageLoader?.LoadAsync(messageId, cancellationToken));
            }

            return loadedMessage;
        }

        /// <summary>
        /// Reads from the account loader when one was resolved, otherwise from the temp loader; no
        /// message id is involved here.
        /// </summary>
        public string LoadHtmlBody(MailMessageSummary message)
        {
            string result = string.Empty;

            if (this.mailMessageLoader != null)
            {
                result = this.mailMessageLoader.LoadHtmlBody(message);
            }
            else
            {
                result = this.tempMailMessageLoader.LoadHtmlBody(message);
            }

            return result;
        }

        public async Task<bool> LoadMessagePartAsync(int messageId, string cid, Stream outputStream, CancellationToken cancellationToken)
        {
            bool loaded = false;

            if (this.sourceMessageId != null)
            {
                if (this.mailMessageLoader != null)
                {
                    loaded = await this.mailMessageLoader.LoadMessagePartAsync(this.sourceMessageId.Value, cid, outputStream, cancellationToken);
                }
                else
                {
                    loaded = await this.tempMailMessageLoader.LoadMessagePartAsync(this.sourceMessageId.Value, cid, outputStream, cancellationToken);
                }
            }

            // Runs when there is no source id or the source lookup returned false, and retries the
            // temp loader with the caller's id.
            if (!loaded)
            {
                loaded = await this.tempMailMessageLoader.LoadMessagePartAsync(messageId, cid, outputStream, cancellationToken);
            }

            return loaded;
        }

        /// <summary>
        /// With an account loader the question is asked about the source id; otherwise it is asked
        /// about the caller's id.
        /// </summary>
        public bool RequiredMessagePartDownload(int messageId)
        {
            if (this.mailMessageLoader != null)
            {
                return this.mailMessageLoader.RequiredMessagePartDownload(this.sourceMessageId.Value);
            }
            else
            {
                return this.tempMailMessageLoader.RequiredMessagePartDownload(messageId);
            }
        }
    }
}
