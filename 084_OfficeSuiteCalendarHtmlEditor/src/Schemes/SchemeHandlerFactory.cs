/*
 * Chooses which resource handler serves each request to the event editor's custom scheme. Create
 * first requires the editor scheme and then routes by URL. Embedded-resource URLs go to the static
 * handler, and editor URLs ending in the create or edit suffix go to the page handlers. Editor
 * paths under the local image route go to the image handler, and everything else gets null. Each
 * handler comes from a factory delegate invoked per matching request.
 */
using OfficeSuite.Calendar.HtmlEditor.Data;
using OfficeSuite.Calendar.HtmlEditor.ResourceHandlers;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Configuration;
using System;
using CefSharp;

namespace OfficeSuite.Calendar.HtmlEditor.Schemes
{
  internal sealed class SchemeHandlerFactory : IEventEditorSchemeHandlerFactory
  {
    private readonly EventEditorContext calendarEditorContext;
    private readonly Func<IStaticResourceHandler> staticResourceHandlerFactory;
    private readonly Func<IEditEventResourceHandler> editEventResourceHandler;
    private readonly Func<ICreateEventResourceHandler> createEventResourceHandler;
    private readonly IGlobalSettings settings;
    private readonly Func<ILocalImageFileFormDataResourceHandler> localImageFileFormDataResourceHandlerFactory;
    public SchemeHandlerFactory(
         EventEditorContext calendarEditorContext,
         Func<IStaticResourceHandler> staticResourceHandlerFactory,
         Func<IEditEventResourceHandler> calendarEventResourceHandlerFactory,
         Func<ICreateEventResourceHandler> calendarEditorIndexPageResourceHandlerFactory,
         IGlobalSettings settings,
         Func<ILocalImageFileFormDataResourceHandler> localImageFileFormDataResourceHandlerFactory)
    {
      this.calendarEditorContext = calendarEditorContext;
      this.staticResourceHandlerFactory = staticResourceHandlerFactory;
      this.editEventResourceHandler = calendarEventResourceHandlerFactory;
      this.createEventResourceHandler = calendarEditorIndexPageResourceHandlerFactory;
      this.settings = settings;
      this.localImageFileFormDataResourceHandlerFactory = localImageFileFormDataResourceHandlerFactory;
    }

    public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
    {
      // Parsed before any check, so a URL that System.Uri cannot parse throws UriFormatException
      // even for a request this method would reject.
      var requestUri = new Uri(request.Url);

      if (schemeName == settings.EventEditorScheme)
      {
        // Checked before the editor URL, so a URL starting with both prefixes is served as a
        // static resource.
        if (request.Url.StartsWith(settings.EmbeddedResourceUrl))
        {
          return staticResourceHandlerFactory();
        }

        if (request.Url.StartsWith(settings.EventEditorUrl))
        {
          // The create suffix is tested before the edit suffix, so a URL ending with both is
          // treated as a new event.
          if (request.Url.EndsWith(settings.EventEditorCreateEvent))
          {
            return createEventResourceHandler();
          }

          if (request.Url.EndsWith(settings.EventEditorEditEvent))
          {
            return editEventResourceHandler();
          }


          // Matches on path and query only, so the route must come right after the leading slash,
          // whatever the host.
          if (requestUri.PathAndQuery.StartsWith("/" + settings.GetContentSrcFromLocallImageFilePath)) {
            return localImageFileFormDataResourceHandlerFactory();
          }
        }
      }

      // Other schemes and unmatched URLs get null, leaving the request without a handler from this
      // factory.
      return null;
    }
  }
}
