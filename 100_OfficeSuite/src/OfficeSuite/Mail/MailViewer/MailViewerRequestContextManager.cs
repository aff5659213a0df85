/*
 * Rebinds a CEF request context to one mail viewer context by replacing its scheme handler
 * factories. Factory providers injected as delegates build a mail-message factory for the browser
 * and context, a static-resource factory and a cid factory for the context. These are registered
 * under the scheme and domain names from the global settings, with the mail-message domain taken
 * from the domain name provider.
 */
using CefSharp;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Mail.Cef;

namespace OfficeSuite.Mail.MailViewer;

internal class MailViewerRequestContextManager : IMailViewerRequestContextManager
{
    private readonly IGlobalSettings settings;
    private readonly IMailViewerDomainNameProvider mailViewerDomainNameProvider;
    private readonly Func<IBrowserContext, MailViewerContext, IMailMessageSchemeHandlerFactory> mailMessageSchemeHandlerFactoryProvider;
    private readonly Func<IStaticResourceSchemeHandlerFactory> staticResourceSchemeHandlerFactoryProvider;
    private readonly Func<MailViewerContext, ICidResourceSchemeHandlerFactory> cidResourceSchemeHandlerFactoryProvider;

    public MailViewerRequestContextManager(IGlobalSettings settings,
        IMailViewerDomainNameProvider mailViewerDomainNameProvider,
        Func<IBrowserContext, MailViewerContext, IMailMessageSchemeHandlerFactory> mailMessageSchemeHandlerFactoryProvider,
        Func<IStaticResourceSchemeHandlerFactory> staticResourceSchemeHandlerFactoryProvider,
        Func<MailViewerContext, ICidResourceSchemeHandlerFactory> cidResourceSchemeHandlerFactoryProvider)
    {
        this.settings = settings;
        this.mailViewerDomainNameProvider = mailViewerDomainNameProvider;
        this.mailMessageSchemeHandlerFactoryProvider = mailMessageSchemeHandlerFactoryProvider;
        this.staticResourceSchemeHandlerFactoryProvider = staticResourceSchemeHandlerFactoryProvider;
        this.cidResourceSchemeHandlerFactoryProvider = cidResourceSchemeHandlerFactoryProvider;
    }

    /// <summary>
    /// A null data leaves the current registrations untouched. Any other type than
    /// MailViewerContext throws ArgumentException before anything changes.
    /// </summary>
    public void ResetSchemeHandlerFactories(IBrowserContext browserContext, IRequestContext requestContext, object data)
    {
        if (data is not null)
        {
            if (data is not MailViewerContext mailViewerContext)
            {
                throw new ArgumentException("data as MailViewerSchemeHandlerContext");
            }

            // All factories and the domain name are obtained before clearing. If a provider
            // throws, the previous registrations stay in place.
            var mailMessageFactory = mailMessageSchemeHandlerFactoryProvider(browserContext, mailViewerContext);
            var staticResourceFactory = staticResourceSchemeHandlerFactoryProvider();
            var cidResourceUrlProvider = cidResourceSchemeHandlerFactoryProvider(mailViewerContext);
            var mailMessageDomainName = mailViewerDomainNameProvider.GetDomainName(mailViewerContext);

            // Clearing first ensures no factory bound to an earlier context keeps answering. After
            // this call exactly three schemes are registered: mail message, embedded resource and
            // cid.
            requestContext.ClearSchemeHandlerFactories();
            requestContext.RegisterSchemeHandlerFactory(settings.MailMessageScheme, mailMessageDomainName, mailMessageFactory);
            requestContext.RegisterSchemeHandlerFactory(settings.EmbeddedResourceScheme, settings.EmbeddedResourceDomain, staticResourceFactory);
            requestContext.RegisterSchemeHandlerFactory(settings.CidScheme, settings.CidDomain, cidResourceUrlProvider);
        }
    }
}
