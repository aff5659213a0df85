/*
 * Serves the HTML page for creating a new calendar event in an embedded CefSharp browser. When CEF
 * asks for the page, ProcessRequestAsync loads the event dataset for the editor context's account
 * and component on a worker task. It then builds a JSON initialization context with
 * GenerateContext, renders CalendarEventTemplate with it and exposes the UTF-8 bytes as the
 * response stream. The context is fixed to the New operation with editing allowed. The status code
 * and stream are set before callback.Continue tells CEF the response is ready.
 */
using CefSharp;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.HtmlEditor.Data;
using OfficeSuite.Calendar.HtmlEditor.Templates;
using OfficeSuite.Calendar.Storage;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Cef;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Configuration;

using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.HtmlEditor.ResourceHandlers
{
  internal class CreateEventResourceHandler : ResourceHandler, ICreateEventResourceHandler
  {
    private readonly ILogger logger;
    private readonly IGlobalSettings settings;
    private readonly ICalendarApplication application;
    private readonly IBrowserContext browserContext;

    /// <summary>
    /// Supplies the account, component identifier, folder and layout direction for every request
    /// this handler serves.
    /// </summary>
    private readonly EventEditorContext calendarEditorContext;

    public CreateEventResourceHandler(
       ILogger logger, 
       IGlobalSettings settings,
       ICalendarApplication application, 
       IBrowserContext browserContext, 
       EventEditorContext calendarEditorContext) : base("text/html")
    {
      this.logger = logger;
      this.settings = settings;
      this.application = application;
      this.browserContext = browserContext;
      this.calendarEditorContext = calendarEditorContext;

      // The base ResourceHandler disposes the MemoryStream assigned in ProcessRequestAsync after
      // the response is read. The headers below tell the browser not to cache the generated page,
      // so a reload asks this handler again.
      AutoDisposeStream = true;
      Headers.Add(
          new NameValueCollection(StringComparer.InvariantCultureIgnoreCase)
          {
            { "Cache-Control", "no-cache, no-store, must-revalidate" }, { "Pragma", "no-cache" }, { "Expires", "0" },
          });

      Charset = "utf-8";
    }

    private string GenerateContext(CalendarEvent calendarEvent, EventEditorContext calendarEditorContext)
    {
      // Property names are camel-cased on serialization, giving keys currentAccount,
      // calendarOperation ("New"), isRtl, readOnly (false) and zoomLevel. A null Account gives an
      // empty currentAccount.
      var context = new
      {
        currentAccount = calendarEditorContext?.Account?.Guid ?? string.Empty,
        calendarOperation = CalendarOperationType.New.ToString(),
        isRtl = calendarEditorContext.IsRightToLeft,
        readOnly = false,
        zoomLevel = this.browserContext.ZoomLevel,
      };

      return JavascriptStringEncoder.JavaScriptStringEncode(
          JsonConvert.SerializeObject(context, new JsonSerializerSettings()
                                               {
                                                 ContractResolver = new CamelCasePropertyNamesContractResolver(),
                                                 StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
                                               }));
    }

    public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
    {
      // The work runs on a thread-pool task handed to Forget with the logger rather than awaited,
      // so the method returns ContinueAsync at once.
      Task
          .Run(() => {
                 try
                 {
                   var dataset = this.application
                                     .GetAccount<ICalendarAccount>(this.calendarEditorContext.Account)
                                     .Events
                                     .GetEventDataset(
                                         calendarEditorContext.ComponentIdentifier,
                                         this.calendarEditorContext.FolderId);

                   var context = this.GenerateContext(dataset?.Root, this.calendarEditorContext);
                   var calendarEventTemplate =
                       new CalendarEventTemplate { Settings = this.settings, InitializationData = context };
                   var eventTemplateByteArray = System.Text.Encoding.UTF8.GetBytes(calendarEventTemplate.TransformText());
                   Stream = new MemoryStream(eventTemplateByteArray);
                   StatusCode = (int)HttpStatusCode.OK;
                 }
                 catch
                 {
                   // A failure marks the response as 500 and rethrows into the task passed to
                   // Forget.
                   StatusCode = (int)HttpStatusCode.InternalServerError;
                   throw;
                 }
                 finally
                 {
                   // Runs on success and on failure, so CEF is not left waiting for this request.
                   callback.Continue();
                 }
               })
          .Forget(this.logger);

      return CefReturnValue.ContinueAsync;
    }
  }
}
