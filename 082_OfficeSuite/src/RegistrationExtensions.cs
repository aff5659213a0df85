/*
 * Registers the mail editor's resource handlers as transient services and builds
 * `IMailEditorRequestContextManager` from nested factory delegates. For each mail context and
 * browser context, the manager's factory resolves a `MailEditorSchemeHandlerFactory`. That factory
 * receives overrides that supply its sub-handlers, each bound to the editor context passed to it.
 */
using System;
using CefSharp;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.MailEditor;
using OfficeSuite.DependencyInjection;

public static class RegistrationExtensions
{
    public static IServiceCollection AddMailEditorServices(this IServiceCollection services)
    {
        services.AddTransient<IAccountSignatureResourceHandler, AccountSignatureResourceHandler>();
        services.AddTransient<IMailEditorIndexPageResourceHandler, MailEditorIndexPageResourceHandler>();
        // The "Editor" name is the key resolved for the message handler inside the scheme factory
        // below.
        services.AddTransient<IMailMessageResourceHandler, MailEditorMessageResourceHandler>("Editor");
        // Every resolution builds a new manager whose factory delegate creates a scheme handler
        // factory for a given mail context and browser context.
        services.AddTransient<IMailEditorRequestContextManager>(provider => provider.GetService<MailEditorRequestContextManager>(
            DependencyOverride.With(new Func<MailEditorContext, IBrowserContext, ISchemeHandlerFactory>((mailContext, browserContext) =>
            {
                return provider.GetService<MailEditorSchemeHandlerFactory>(
                    DependencyOverride.With(new Func<MailEditorContext, IBase64FormDataResourceHandler>((editorContext) =>
                    {
                        // The payload processor is resolved with the editor context, then injected
                        // into the form-data handler as its `IBase64PayloadProcessor`.
                        return provider.GetService<IBase64FormDataResourceHandler>(
                            DependencyOverride.With<IBase64PayloadProcessor>(provider.GetService<MailEditorBase64PayloadProcessor>(DependencyOverride.With(editorContext))));
                    })),
                    DependencyOverride.With(new Func<MailEditorContext, ILocalImageFileFormDataResourceHandler>((editorContext) =>
                    {
                        // The image file processor is bound to the same editor context in the same
                        // way, then injected as the handler's `IImageFileProcessor`.
                        return provider.GetService<ILocalImageFileFormDataResourceHandler>(
                            DependencyOverride.With<IImageFileProcessor>(provider.GetService<MailEditorImageFileProcessor>(DependencyOverride.With(editorContext))));
                    })),
                    DependencyOverride.With(browserContext),
                    DependencyOverride.With(new Func<IStaticResourceHandler>(() => provider.GetService<MailEditorStaticResourceHandler>())),
                    DependencyOverride.With(mailContext),
                    DependencyOverride.With(new Func<MailEditorContext, IMailMessageResourceHandler>((mailContext) =>
                    {
                        // Uses the delegate's own `mailContext` argument, so the message handler
                        // is bound to whichever context the factory is called with.
                        return provider.GetService<IMailMessageResourceHandler>("Editor", DependencyOverride.With(mailContext));
                    })),
                    DependencyOverride.With(new Func<MailEditorContext,IBrowserContext, IMailEditorIndexPageResourceHandler>((mailContext, browserContext) =>
                    {
                        // The index page handler receives both contexts passed to this delegate.
                        return provider.GetService<IMailEditorIndexPageResourceHandler>(
                            DependencyOverride.With(browserContext), 
                            DependencyOverride.With(mailContext));
                    }
                )));
            }))));

        return services;
    }
}
