/*
 * Registers CEF-related services. One singleton is a factory that resolves an ICidResourceHandler
 * with the given account items supplied as a dependency override. Three handler interfaces get
 * transient bindings.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Common.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using CefSharp;

public static partial class RegistrationExtensions
{
    public static IServiceCollection AddCefServices(this IServiceCollection services)
    {
        services
        .AddSingleton(provider =>
        {
            // The factory delegate is shared, but each call resolves again through the provider,
            // passing that call's messages.
            Func<IEnumerable<AccountItem>, ICidResourceHandler> func = (messages) =>
            {
                var result = provider.GetService<ICidResourceHandler>(
                    DependencyOverride.With(messages));

                return result;
            };

            return func;
        })
        .AddTransient<IBase64FormDataResourceHandler, Base64FormDataResourceHandler>()
        .AddTransient<ILocalImageFileFormDataResourceHandler, LocalImageFileFormDataResourceHandler>()
        .AddTransient<IRenderProcessMessageHandler, RenderProcessMessageHandler>()
        ;

        return services;
    }
}
