/*
 * Hands CefSharp a handler for mail message resource requests. The browser context and viewer
 * context are fixed when this factory is built. Each Create call passes both to the injected
 * factory, whatever the browser, frame, scheme or request, so every request gets a new handler
 * that works from the same message context.
 */
using System;
using CefSharp;
using OfficeSuite.Mail.Cef;

namespace OfficeSuite.Mail.MailViewer
{
    internal class MailMessageSchemeHandlerFactory : IMailMessageSchemeHandlerFactory
    {
        private readonly IBrowserContext browserContext;
        private readonly MailViewerContext mailViewerContext;
        private readonly Func<IBrowserContext, MailViewerContext, IMailMessageResourceHandler> mailMessageResourceHandlerFactory;

        public MailMessageSchemeHandlerFactory(
            IBrowserContext browserContext,
            MailViewerContext mailViewerContext,
            Func<IBrowserContext, MailViewerContext, IMailMessageResourceHandler> mailMessageResourceHandlerFactory)
        {
            this.browserContext = browserContext;
            this.mailViewerContext = mailViewerContext;
            this.mailMessageResourceHandlerFactory = mailMessageResourceHandlerFactory;
        }

        public IResourceHandler Create(
            IBrowser browser,
            IFrame frame,
            string schemeName,
            IRequest request)
        {
            return mailMessageResourceHandlerFactory(browserContext, mailViewerContext);
        }
    }
}
