/*
 * Serves message data to the mail composer, reading through the source account's loader when one
 * resolves and through the temp loader otherwise. The constructor resolves the account loader only
 * when both a source message id and a source account are given and the application returns a mail
 * account for that account. When a source id is set, loads and part lookups use it instead of the
 * id passed in. Message part lookups also fall back to the temp loader with the passed id when the
 * first lookup finds nothing.
 */
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Organizer.Storage.Entities;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GalreRex.Mail.Wpf.Core
{
    public class MailCompositionMessageLoader : IMailMessageLoader
    {
        private readonly int? sourceMessageId;
        private readonly Account sourceAccount;
        private readonly IApplication application;
        /// <summary>
        /// mailMessageLoader stays null unless the constructor resolved a mail account; every
        /// method checks it to choose between the account loader and the temp loader.
        /// </summary>
        private readonly IMailMessageLoader mailMessageLoader,
            tempMailMessageLoader;
        
        public MailCompositionMessageLoader(int? sourceMessageId, Account sourceAccount, IApplication application, ITempMailMessageLoader tempMailMessageLoader)
        {
            this.sourceMessageId = sourceMessageId;
            this.sourceAccount = sourceAccount;
            this.application = application;
            this.tempMailMessageLoader = tempMailMessageLoader;
            // Both conditions must hold, so a source id without an account, or an account without
            // an id, leaves only the temp loader in use.
            if (sourceMessageId.HasValue && sourceAccount != null)
            {
                var mailAccount = application.GetMailAccount(sourceAccount);
                if (mailAccount != null)
                {
                    this.mailMessageLoader = mailAccount.MailMessageLoader;
                }
            }
        }

        /// <summary>
        /// The messageId argument is used only when no source id was given; with sourceMessageId 7
        /// and messageId 3, message 7 is loaded.
        /// </summary>
        public async Task<MailMessageSummary> LoadAsync(int messageId, CancellationToken cancellationToken = default(CancellationToken))
        {
            MailMessageSummary message;
            if (sourceMessageId != null)
            {
                if (mailMessageLoader != null)
                {
                    message = await mailMessageLoader?.LoadAsync(sourceMessageId.Value, cancellationToken);
                }
                else
                {
                    // Without a resolved account loader the source message is read through the
                    // temp loader.
                    message = await tempMailMessageLoader?.LoadAsync(sourceMessageId.Value, cancellationToken);
                }
            }
            else
            {
                message = await tempMailMessageLoader?.LoadAsync(messageId, cancellationToken);
            }

            return message;
        }

        /// <summary>
        /// The loader is chosen by whether the account loader resolved, not by whether a source id
        /// exists.
        /// </summary>
        public string LoadHtmlBody(MailMessageSummary message)
        {
            var htmlBody = string.Empty;
            if (mailMessageLoader != null)
            {
                htmlBody = mailMessageLoader.LoadHtmlBody(message);
            }
            else
            {
                htmlBody = tempMailMessageLoader.LoadHtmlBody(message);
            }

            return htmlBody;
        }

        public async Task<bool> LoadMessagePartAsync(int messageId, string cid, Stream outputStream, CancellationToken cancellationToken)
        {
            var isLoaded = false;
            if (sourceMessageId != null)
            {
                if (mailMessageLoader != null)
                {
                    isLoaded = await mailMessageLoader.LoadMessagePartAsync(sourceMessageId.Value, cid, outputStream, cancellationToken);
                }
                else
                {
                    isLoaded = await tempMailMessageLoader.LoadMessagePartAsync(sourceMessageId.Value, cid, outputStream, cancellationToken);
                }
            }

            // Also runs when the source lookup returned false, so a part missing from the source
            // message is then looked up with messageId in the temp loader.
            if (!isLoaded)
            {
                isLoaded = await tempMailMessageLoader.LoadMessagePartAsync(messageId, cid, outputStream, cancellationToken);
            }
            return isLoaded;
        }

        public bool RequiredMessagePartDownload(int messageId)
        {
            if (mailMessageLoader != null)
            {
                // Value is safe to read here because the constructor assigns mailMessageLoader
                // only when sourceMessageId has a value; messageId is ignored in this branch.
                return mailMessageLoader.RequiredMessagePartDownload(sourceMessageId.Value);
            }

            return tempMailMessageLoader.RequiredMessagePartDownload(messageId);
        }
    }
}
