/*
 * Creates a new MailCompositionMessageLoader for each request, passing the given source message id
 * and account together with the application and temp loader this factory was built with.
 */
using GalreRex.Mail.Core;
using GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Mail.Wpf.Core
{
    public class MailCompositionMessageLoaderFactory : IMailCompositionMessageLoaderFactory
    {
        private readonly IMailApplication application;

        private readonly ITempMailMessageLoader tempMailMessageLoader;

        public MailCompositionMessageLoaderFactory(
            IMailApplication application, 
            ITempMailMessageLoader tempMailMessageLoader)
        {
            this.application = application;
            this.tempMailMessageLoader = tempMailMessageLoader;
        }

        /// <summary>
        /// A null id or account gives a loader that reads only through the temp loader.
        /// </summary>
        public IMailMessageLoader Create(
            int? sourceMessageId,
            Account sourceAccount)
        {
            return new MailCompositionMessageLoader(sourceMessageId, sourceAccount, this.application, this.tempMailMessageLoader);
        }
    }
}
