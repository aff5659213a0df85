/*
 * Registers the mail viewer's services with the container: a transient request context manager, a
 * singleton domain name provider, and singleton factory delegates. The delegates capture the
 * container and pass each call's arguments on as dependency overrides. Callers therefore supply
 * the browser context, mail context and loader at runtime, and everything else comes from the
 * container.
 */
using OfficeSuite.DependencyInjection;
using GalreRex.Mail.Cef;
using GalreRex.Mail.Core;

namespace GalreRex.Mail.MailViewer
{
    public static class RegistrationExtensions
    {
        public static IServiceCollection AddMailViewerRegistrations(this IServiceCollection services)
        {
            services.AddTransient<IMailViewerRequestContextManager, MailViewerRequestContextManager>();

            // The delegate is registered once, but it asks the container for the factory again on
            // every call.
            services.AddSingleton(c => new System.Func<IStaticResourceSchemeHandlerFactory>(() => c.GetService<StaticResourceSchemeHandlerFactory>()));
            services.AddSingleton(c => new System.Func<IMailContext, IMailMessageLoader, ICidResourceSchemeHandlerFactory>(
                (mailContext, mailMessageLoader) => c.GetService<CidResourceSchemeHandlerFactory>(
                DependencyOverride.With(mailMessageLoader),
                DependencyOverride.With(mailContext))));

            services.AddSingleton(c => new System.Func<IBrowserContext, IMailContext, IMailMessageLoader, IMailMessageSchemeHandlerFactory>(
               (browserContext, mailContext, mailMessageLoader) =>
               {
                   // The resource handler delegate is looked up under the name "MailViewer" and
                   // handed to the factory as an override.
                   var mailMessageResourceHandlerFunc = c.GetService<System.Func<IBrowserContext, IMailContext, IMailMessageLoader, IMailMessageResourceHandler>>("MailViewer");
                   return c.GetService<MailMessageSchemeHandlerFactory>(
                       DependencyOverride.With(mailMessageResourceHandlerFunc),
                       DependencyOverride.With(browserContext),
                       DependencyOverride.With(mailContext),
                       DependencyOverride.With(mailMessageLoader)
                       );
               }));

            services.AddSingleton<IMailViewerDomainNameProvider, MailViewerDomainNameProvider>();
            return services;
        }
    }
}
