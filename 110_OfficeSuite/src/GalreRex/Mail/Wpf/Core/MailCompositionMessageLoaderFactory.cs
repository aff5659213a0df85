/*
 * Creates a composition message loader on each call, handing it the application and temp loader
 * given at construction along with the caller's source message id and account.
 */
using GalreRex.Framework;
using GalreRex.Framework.Wpf;
using GalreRex.Mail.Common;
using GalreRex.Mail.Core;
using GalreRex.Organizer.Common;
using GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Mail.Wpf.Core
{
    public class MailCompositionMessageLoaderFactory : IMailCompositionMessageLoaderFactory
    {
        private readonly IApplication application;
        private readonly ITempMailMessageLoader tempMailMessageLoader;

        public MailCompositionMessageLoaderFactory(IApplication application, ITempMailMessageLoader tempMailMessageLoader)
        {
            this.application = application;
            this.tempMailMessageLoader = tempMailMessageLoader;
        }

        /// <summary>
        /// A null id or account gives a loader that reads only through the temp loader.
        /// </summary>
        public IMailMessageLoader Create(int? sourceMessageId, Account sourceAccount)
        {
            return new MailCompositionMessageLoader(sourceMessageId, sourceAccount, application, tempMailMessageLoader);
        }
    }
}
