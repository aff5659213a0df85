/*
 * Extends image saving for mail so that images addressed as "cid:" references are read from
 * message parts instead of going through the base lookup. GetImageResourceType and GetImageData
 * each check the address prefix or the resource type, then either handle the CID case here or
 * defer to the base class. Both CID paths walk the account and message pairs from GetMessageInfos,
 * resolve each mail account through the application, and look up the part by the ID that follows
 * "cid:". The first part found wins, and image streams come from the injected memory stream
 * factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class SaveMailImageCommand : SaveImageCommand
    {
        /// <summary>
        /// Resolves the mail account for each account that GetMessageInfos yields.
        /// </summary>
        readonly IApplication application;
        IMemoryStreamFactory recyclableMemoryStreamManager;

        public SaveMailImageCommand(ILogger logger, HtmlView htmlViewer, IApplication application,
            IMemoryStreamFactory recyclableMemoryStreamManager)
            : base(logger, htmlViewer)
        {
            this.application = application;
            this.recyclableMemoryStreamManager = recyclableMemoryStreamManager;
        }

        /// <summary>
        /// Returns an empty sequence by default, so CID lookups find nothing unless a subclass
        /// supplies account and message pairs.
        /// </summary>
        protected virtual IEnumerable<(Organizer.Common.Data.Account account, int messageId)> GetMessageInfos()
            => Enumerable.Empty<(Organizer.Common.Data.Account account, int messageId)>();

        /// <summary>
        /// The prefix check is case-sensitive, so an address starting with "CID:" falls through to
        /// the base handling.
        /// </summary>
        protected bool IsCid(string imagePath)
        {
            return imagePath.StartsWith("cid:");
        }

        protected override (ImageResourceType RecourceType, string MimeType) GetImageResourceType(string imageAddress)
        {
            ImageResourceType imageResourceType = ImageResourceType.None;
            string mimeType = null;

            if (IsCid(imageAddress))
            {
                imageResourceType = ImageResourceType.Cid;
                mimeType = GetCidMimeType(imageAddress);
            }
            else
            {
                (imageResourceType, mimeType) = base.GetImageResourceType(imageAddress);
            }

            return (imageResourceType, mimeType);
        }

        private string GetCidMimeType(string imageAddress)
        {
            string mimeType = null;

            foreach (var (account, messageId) in GetMessageInfos())
            {
                if (account != null)
                {
                    var accountMail = application.GetAccount<IMailAccount>(account);
                    if (accountMail != null)
                    {
                        // Substring(4) drops the "cid:" prefix, so "cid:logo@mail" becomes
                        // "logo@mail". The message ID is cast to ulong for the lookup.
                        var messagePart = accountMail.MailMessageLoader.GetMessagePart((ulong)messageId, imageAddress.Substring(4, imageAddress.Length - 4));
                        if (messagePart != null)
                        {
                            // Joins type and subtype, so "image" and "png" give "image/png". The
                            // result stays null if no part matches.
                            mimeType = messagePart.ContentMediaType + "/" + messagePart.ContentMediaSubType;
                            break;
                        }
                    }
                }
            }

            return mimeType;
        }

        protected async Task<Stream> TryGetCidImageAsync(string imageAddress)
        {
            Stream imageStream = null;

            foreach (var messageInfo in GetMessageInfos())
            {
                var (account, messageId) = messageInfo;
                if (account != null)
                {
                    var accountMail = application.GetAccount<IMailAccount>(account);
                    if (accountMail != null)
                    {
                        var messagePart = accountMail.MailMessageLoader.GetMessagePart((ulong)messageId,
                            imageAddress.Substring(4, imageAddress.Length - 4));
                        if (messagePart != null)
                        {
                            // A new stream is taken for each matching part. If loading fails, the
                            // loop moves on, and the last stream taken is the one returned.
                            imageStream = recyclableMemoryStreamManager.GetStream();
                            if (await accountMail.MailMessageLoader.LoadMessagePartAsync(messagePart, imageStream, CancellationToken.None))
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // The error is logged only when no part matched at all.
            if (imageStream == null)
            {
                logger.LogError($"Failed to load image {imageAddress} in MailEditor. CID Not found!");
            }

            return imageStream;
        }


        /// <summary>
        /// Chooses the loader from the type that GetImageResourceType reported.
        /// </summary>
        protected override async Task<Stream> GetImageData(string imageAddress, ImageResourceType imageResourceType)
        {
            Stream imageData = null;
            if (imageResourceType == ImageResourceType.Cid)
            {
                imageData = await TryGetCidImageAsync(imageAddress);
            }
            else
            {
                imageData = await base.GetImageData(imageAddress, imageResourceType);
            }

            return imageData;
        }
    }
}
