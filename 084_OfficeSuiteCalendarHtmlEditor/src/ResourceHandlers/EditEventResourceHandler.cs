/*
 * Serves the HTML page for editing or viewing an existing calendar event in an embedded CefSharp
 * browser. On a worker task, ProcessRequestAsync loads the event dataset for the editor context
 * and picks the occurrence matching the context's RecurrenceId, or else the series root.
 * GenerateContext turns that event into a JSON initialization context. CanEditContent then chooses
 * between the editable CalendarEventTemplate and the read-only CalendarEventViewerTemplate. The
 * rendered text becomes the UTF-8 response stream before callback.Continue signals CEF.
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
using OfficeSuite.Organizer.Core.ServiceInterfaces;

using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.HtmlEditor.ResourceHandlers
{
  internal class EditEventResourceHandler : ResourceHandler, IEditEventResourceHandler
  {
    private readonly EventEditorContext calendarEditorContext;
    /// <summary>
    /// Used only by GenerateContext, to turn the stored description into the htmlData value sent to
    /// the page.
    /// </summary>
    private readonly IEventDescriptionFormatter eventDescriptionMetadataFilter;
    private readonly ICalendarApplication application;
    private readonly ILogger logger;
    private readonly IBrowserContext browserContext;
    private readonly IGlobalSettings settings;

    public EditEventResourceHandler(
        ICalendarApplication application,
        ILogger logger,
        IGlobalSettings settings,
        IBrowserContext browserContext,
        EventEditorContext calendarContext,
        IEventDescriptionFormatter eventDescriptionMetadataFilter) : base("text/html")
    {
      this.calendarEditorContext = calendarContext;
      this.eventDescriptionMetadataFilter = eventDescriptionMetadataFilter;
      this.application = application;
      this.logger = logger;
      this.settings = settings;

      this.browserContext = browserContext;
      // The base handler disposes the response stream after use. The headers stop the browser from
      // caching a page whose content depends on the current event.
      AutoDisposeStream = true;
      Headers.Add(
          new NameValueCollection(StringComparer.InvariantCultureIgnoreCase)
          {
            { "Cache-Control", "no-cache, no-store, must-revalidate" }, { "Pragma", "no-cache" }, { "Expires", "0" },
          });

      Charset = "utf-8";
    }

    /// <summary>
    /// The description is sent as HTML without its metadata block; a missing event gives an empty
    /// string.
    /// </summary>
    private string GenerateContext(CalendarEvent calendarEvent, EventEditorContext calendarEditorContext)
    {
      // readOnly is the inverse of CanEditContent, the same flag that later selects the template,
      // so the page state matches the chosen template. With camel-case naming, the JSON carries
      // keys such as htmlData, readOnly and highlightRegex.
      var context = new
                    {
                      htmlData = this.eventDescriptionMetadataFilter.FilterEventDescription(calendarEvent?.Description) ?? string.Empty,
                      currentAccount = calendarEditorContext?.Account?.Guid ?? string.Empty,
                      calendarOperation = CalendarOperationType.Edit.ToString(),
                      isRtl = calendarEditorContext.IsRightToLeft,
                      readOnly = !calendarEditorContext.CanEditContent,
                      zoomLevel = browserContext.ZoomLevel,
                      highlightRegex = calendarEditorContext.HighlightRegex
                    };

      return JavascriptStringEncoder.JavaScriptStringEncode(
          JsonConvert.SerializeObject(context, new JsonSerializerSettings()
          {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
          }));
    }

    public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
    {
      // The task goes to Forget with the logger instead of being awaited, so CEF receives
      // ContinueAsync immediately and waits for callback.Continue.
      Task
          .Run(() =>
          {
            try
            {
              var account = this.application.GetAccount<ICalendarAccount>(this.calendarEditorContext.Account);
              var dataset = account.Events.GetEventDataset(this.calendarEditorContext.ComponentIdentifier, this.calendarEditorContext.FolderId);
              // An item whose RecurrenceId equals the context's selects that single occurrence.
              // With no match, the dataset's Root is used, so the page falls back to the series
              // event.
              var calendarEvent = dataset.FirstOrDefault(e => e.RecurrenceId == this.calendarEditorContext.RecurrenceId) ?? dataset.Root;
              var context = this.GenerateContext(calendarEvent, this.calendarEditorContext);

              string eventTemplate = string.Empty;
              if (this.calendarEditorContext.CanEditContent)
              {
                eventTemplate = new CalendarEventTemplate() { Settings = this.settings, InitializationData = context }.TransformText();
              }
              else
              {
                // Only the viewer template also receives a collapsed scrollbar length, derived
                // from the browser's current zoom level.
                var scrollbarLength = ZoomUtil.CalculateScrollBarCollapsedLength(this.browserContext.ZoomLevel);
                eventTemplate = new CalendarEventViewerTemplate() { Settings = this.settings, InitializationData = context, ScrollbarLength = scrollbarLength }.TransformText();
              }

              var eventTemplateByteArray = System.Text.Encoding.UTF8.GetBytes(eventTemplate);
              Stream = new MemoryStream(eventTemplateByteArray);
              StatusCode = (int)HttpStatusCode.OK;
            }
            catch
            {
              // Sets 500 and rethrows, so the failure reaches the task passed to Forget, while
              // finally still releases the waiting CEF request.
              StatusCode = (int)HttpStatusCode.InternalServerError;
              throw;
            }
            finally
            {
              callback.Continue();
            }
          })
          .Forget(this.logger);

      return CefReturnValue.ContinueAsync;
    }
  }
}
