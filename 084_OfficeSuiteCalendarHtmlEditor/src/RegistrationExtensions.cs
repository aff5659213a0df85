/*
 * Registers the calendar HTML editor services: transient resource handlers, an image processor,
 * and an IEventEditorSchemeRegistrator built from SchemeRegistrator. The registrator is given a
 * function that, for an event editor context and a browser context, builds a SchemeHandlerFactory.
 * The handler factories inside it resolve a new handler on each call. The edit, create and local
 * image handlers receive the same context and browser context, while the static handler gets no
 * overrides.
 */
using CefSharp;
using OfficeSuite.Calendar.HtmlEditor.Data;
using OfficeSuite.Calendar.HtmlEditor.ResourceHandlers;
using OfficeSuite.Calendar.HtmlEditor.Schemes;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Cef;
using System;

namespace OfficeSuite.Calendar.HtmlEditor
{
    public static class RegistrationExtensions
    {
        /// <summary>
        /// Wraps resolution of T in a Func override so a consumer can resolve T later. Each
        /// invocation goes back to the provider.
        /// </summary>
        public static DependencyOverride CreateFactoryOverride<T>(this OfficeSuite.DependencyInjection.IServiceProvider provider)
        {
            return DependencyOverride.With<Func<T>>(() => provider.GetService<T>());
        }

        public static IServiceCollection AddCalendarHtmlEditorServices(this IServiceCollection serviceCollection)
        {
            serviceCollection
                .AddTransient<IStaticResourceHandler, StaticEventResourceHandler>()
                .AddTransient<IEditEventResourceHandler, EditEventResourceHandler>()
                .AddTransient<ICreateEventResourceHandler, CreateEventResourceHandler>()
                .AddTransient<IImageFileProcessor, Base64DataUrlImageFileProcessor>()
                .AddTransient<IEventEditorSchemeRegistrator>(provider =>
                {
                    // The registration is transient, so each resolution builds a new
                    // SchemeRegistrator that carries this factory function.
                    return provider.GetService<SchemeRegistrator>(
                        DependencyOverride.With<Func<EventEditorContext, IBrowserContext, ISchemeHandlerFactory>>(
                            (context, browserContext) =>
                            {
                                // Make sure the registered objects have the values the function was invoked with
                                var contextOverride = DependencyOverride.With(context);
                                var browserContextOverride = DependencyOverride.With(browserContext);

                                // The static handler is resolved without the context overrides.
                                var staticSchemeHandlerFactory = DependencyOverride.With<Func<IStaticResourceHandler>>(() => provider.GetService<IStaticResourceHandler>());
                                // Each invocation resolves a new instance, injecting the captured
                                // context and browser context.
                                var editEventHandlerFactory = DependencyOverride.With<Func<IEditEventResourceHandler>>(() => provider.GetService<IEditEventResourceHandler>(contextOverride, browserContextOverride));
                                var createEventHandlerFactory = DependencyOverride.With<Func<ICreateEventResourceHandler>>(() => provider.GetService<ICreateEventResourceHandler>(contextOverride, browserContextOverride));
                                var eventImageHandlerFactory = DependencyOverride.With<Func<ILocalImageFileFormDataResourceHandler>>(() => provider.GetService<ILocalImageFileFormDataResourceHandler>(contextOverride, browserContextOverride));

                                // The context override is created again here instead of reusing
                                // contextOverride, and both carry the same value.
                                return provider.GetService<SchemeHandlerFactory>(
                                    DependencyOverride.With(context), staticSchemeHandlerFactory, editEventHandlerFactory, createEventHandlerFactory, eventImageHandlerFactory);
                            }));
                });

            // Returns the same collection so registrations can be chained.
            return serviceCollection;
        }
    }
}
