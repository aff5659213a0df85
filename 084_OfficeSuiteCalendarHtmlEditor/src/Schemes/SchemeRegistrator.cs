/*
 * Wires the event editor's scheme handling into a browser request context for a given editor
 * context. ResetSchemeHandlerFactories builds one handler factory from the supplied
 * EventEditorContext and browser context. It then clears every factory already on the request
 * context and registers that same factory for five scheme and domain pairs.
 */
using CefSharp;
using OfficeSuite.Calendar.HtmlEditor.Data;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Configuration;
using System;

namespace OfficeSuite.Calendar.HtmlEditor.Schemes
{
  internal class SchemeRegistrator : IEventEditorSchemeRegistrator
  {
    private readonly IGlobalSettings settings;
    private readonly Func<EventEditorContext, IBrowserContext, ISchemeHandlerFactory> schemeHandlerFactoryProvider;

    public SchemeRegistrator(
        IGlobalSettings settings,
        Func<EventEditorContext, IBrowserContext, ISchemeHandlerFactory> schemeHandlerFactoryProvider)
    {
      this.settings = settings;
      this.schemeHandlerFactoryProvider = schemeHandlerFactoryProvider;
    }

    public void ResetSchemeHandlerFactories(IBrowserContext browserContext, IRequestContext requestContext, object data)
    {
      // data must be an EventEditorContext; any other type or null throws ArgumentException before
      // the request context is touched.
      var calendarEditorContext = data as EventEditorContext;

      if (calendarEditorContext == null)
      {
        throw new ArgumentException("data as CalendarViewerContext");
      }

      var eventEditorSchemeHandlerFactory =
          this.schemeHandlerFactoryProvider(calendarEditorContext, browserContext);

      // Clearing comes first so factories from an earlier reset do not keep serving with a stale
      // editor context.
      requestContext.ClearSchemeHandlerFactories();

      requestContext.RegisterSchemeHandlerFactory(
          this.settings.EventEditorScheme, this.settings.EventEditorDomain, eventEditorSchemeHandlerFactory);

      requestContext.RegisterSchemeHandlerFactory(
          this.settings.EmbeddedResourceScheme, this.settings.EmbeddedResourceDomain, eventEditorSchemeHandlerFactory);

      // The mail message scheme is registered twice, once for the mail editor domain and once
      // below for the signature domain.
      requestContext.RegisterSchemeHandlerFactory(
          this.settings.MailMessageScheme, this.settings.MailEditorDomain, eventEditorSchemeHandlerFactory);

      requestContext.RegisterSchemeHandlerFactory(
          this.settings.CidScheme, this.settings.CidDomain, eventEditorSchemeHandlerFactory);

      requestContext.RegisterSchemeHandlerFactory(
          this.settings.MailMessageScheme,
          this.settings.SignatureDomain,
          eventEditorSchemeHandlerFactory);
    }
  }
}
