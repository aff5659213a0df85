/*
 * Registers the mail viewer's services. Scheme handler factories are registered as singleton
 * delegates that resolve an instance from the container on each call, passing that call's browser
 * and viewer contexts as DependencyOverride values. The message handler delegate is registered and
 * looked up under the name "MailViewer". MailViewerHost is transient, so each resolution yields
 * its own host with its own cancellation and semaphore state.
 */
using System;
using CommonServiceLocator;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.MailViewer;
using QuareFen.Telemetry;
using OfficeSuite.Framework;

public static partial class RegistrationExtensions
{
    public static IServiceCollection AddMailViewerServices(this IServiceCollection services)
    {
        services.AddTransient<IMailViewerRequestContextManager, MailViewerRequestContextManager>();

        services.AddSingleton<Func<IStaticResourceSchemeHandlerFactory>>((c) =>
        {
            // The delegate resolves the factory from the container at call time, not when it is
            // registered.
            return () => c.GetService<StaticResourceSchemeHandlerFactory>();
        });

        services.AddSingleton<Func<MailViewerContext, ICidResourceSchemeHandlerFactory>>((c) =>
        {
            return (mailViewerContext) => c.GetService<CidResourceSchemeHandlerFactory>(DependencyOverride.With(mailViewerContext));
        });

        services.AddSingleton<Func<IBrowserContext, MailViewerContext, IMailMessageSchemeHandlerFactory>>((c) =>
        {
            return (browserContext, mailViewerContext) =>
            {
                // Looked up by the name "MailViewer", which matches the registration below. The
                // lookup runs when the delegate is called, so the order of registrations here does
                // not matter.
                var mailMessageResourceHandlerFactory = c.GetService<Func<IBrowserContext, MailViewerContext, IMailMessageResourceHandler>>("MailViewer");

                return c.GetService<MailMessageSchemeHandlerFactory>(
                    DependencyOverride.With(mailMessageResourceHandlerFactory),
                    DependencyOverride.With(browserContext),
                    DependencyOverride.With(mailViewerContext));
            };
        });

        services.AddTransient<IMailMessageResourceHandler, MailViewerMessageResourceHandler>("Viewer");

        services.AddSingleton<Func<IBrowserContext, MailViewerContext, IMailMessageResourceHandler>>(provider =>
        {
            return (browserContext, mailViewerContext) =>
            {
                return provider.GetService<MailViewerMessageResourceHandler>(
                    DependencyOverride.With(browserContext),
                    DependencyOverride.With(mailViewerContext));
            };
        }, "MailViewer");

        services.AddSingleton<IMailViewerDomainNameProvider, MailViewerDomainNameProvider>();
        services.AddTransient<MailViewerHost>();

        return services;
    }
}
