/*
 * Routes CefSharp custom-scheme requests from the mail viewer to one of three resource handlers.
 * The factory keeps one mail context and one message loader, plus delegates that build handlers.
 * On each request it compares the scheme name and URL prefix with values from the global settings
 * to choose a handler, and passes the same context and loader to each message or cid handler it
 * creates.
 */
using CefSharp;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Configuration;
using System;

namespace OfficeSuite.Mail.MailViewer
{
    public sealed class MailViewerSchemeHandlerFactory: ISchemeHandlerFactory
    {
        private readonly IMailContext mailContext;
        private readonly IMailMessageLoader mailMessageLoader;
        private readonly Func<IStaticResourceHandler> staticResourceHandlerFactory;
        private readonly Func<IMailContext, IMailMessageLoader, IMailMessageResourceHandler> mailMessageResourceHandlerFactory;
        private readonly Func<IMailContext, IMailMessageLoader, ICidResourceHandler> requestCidHandlerFactory;
        private readonly IGlobalSettings settings;

        public MailViewerSchemeHandlerFactory(IMailContext mailContext, 
            IMailMessageLoader mailMessageLoader, 
            Func<IStaticResourceHandler> staticResourceHandlerFactory, 
            Func<IMailContext, IMailMessageLoader, IMailMessageResourceHandler> mailMessageResourceHandlerFactory,
            Func<IMailContext, IMailMessageLoader, ICidResourceHandler> requestCidHandlerFactory,
            IGlobalSettings settings)
        {
            this.mailContext = mailContext;
            this.mailMessageLoader = mailMessageLoader;
            this.staticResourceHandlerFactory = staticResourceHandlerFactory;
            this.mailMessageResourceHandlerFactory = mailMessageResourceHandlerFactory;
            this.requestCidHandlerFactory = requestCidHandlerFactory;
            this.settings = settings;
        }

        public IResourceHandler Create (IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            // The scheme is checked first. Within the mail message scheme, the embedded-resource
            // prefix is tested before the message prefix, so a URL that matches both goes to the
            // static handler.
            if (schemeName == settings.MailMessageScheme)
            {
                if (request.Url.StartsWith (settings.EmbeddedResourceUrl))
                    return staticResourceHandlerFactory();
                else if (request.Url.StartsWith (settings.MailMessageUrl))
                    return mailMessageResourceHandlerFactory (mailContext, mailMessageLoader);
            }
            else if (schemeName == settings.CidScheme)
                return requestCidHandlerFactory (mailContext, mailMessageLoader);

            // Null is returned when no scheme or URL prefix matches, so CefSharp gets no handler
            // for that request.
            return null;
        }
    }
}
