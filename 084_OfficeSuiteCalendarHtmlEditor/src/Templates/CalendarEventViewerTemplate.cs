/*
 * Builds the HTML page shown by the calendar event viewer. TransformText writes a head containing
 * the initialization data, shared and local styles, script tags for the viewer scripts, and a
 * scrollbar size rule, followed by a body holding only a line break. InitializationData, Settings
 * and ScrollbarLength must be set before TransformText runs, since every script URL starts with
 * Settings.EmbeddedResourceUrl. All text goes into the base class buffer, GenerationEnvironment,
 * whose contents are returned.
 */
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Configuration;
using Resources = OfficeSuite.Calendar.HtmlEditor.Properties.Resources;

namespace OfficeSuite.Calendar.HtmlEditor.Templates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "CalendarEventViewerTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    public class CalendarEventViewerTemplate : CalendarEventViewerTemplateBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            // InitializationData is placed inside a single-quoted JavaScript string and passed to
            // JSON.parse. It must therefore be JSON text that stays valid inside that string
            // literal.
            this.Write("<html>\r\n<head>\r\n    <script> window.initializationData = JSON.parse(\'");
            
            #line 10 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(InitializationData));
            
            #line default
            #line hidden
            this.Write("\')</script>\r\n\r\n    <style id=\'_osm_style\'>");
            
            #line 13 "CalendarEventViewerTemplate.tt"
            // The shared styles sit in the element with id _osm_style. The local styles follow, so
            // their rules win over shared ones of equal specificity.
            this.Write(this.ToStringHelper.ToStringWithCulture(SharedResources.Styles));

            
            #line default
            #line hidden
            this.Write("</style>\r\n    <style>");
            
            #line 14 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(SharedResources.LocalStyles));
            
            #line default
            #line hidden
            this.Write("</style>\r\n\r\n    <script src=\'");
            
            #line 16 "CalendarEventViewerTemplate.tt"
            // Every script is loaded from under the embedded resource URL; a base of B gives
            // B/jquery.js. Script tags run in document order, so the libraries load before
            // application.js and calendar-viewer-application.js.
            this.Write(this.ToStringHelper.ToStringWithCulture(Settings.EmbeddedResourceUrl));
            
            #line default
            #line hidden
            this.Write("/jquery.js\'></script>\r\n    <script src=\'");
            
            #line 17 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Settings.EmbeddedResourceUrl));
            
            #line default
            #line hidden
            this.Write("/linkify.min.js\'></script>\r\n    <script src=\'");
            
            #line 18 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Settings.EmbeddedResourceUrl));
            
            #line default
            #line hidden
            this.Write("/linkify-element.min.js\'></script>\r\n    <script src=\'");
            
            #line 19 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Settings.EmbeddedResourceUrl));
            
            #line default
            #line hidden
            this.Write("/application.js\'></script>\r\n\t<script src=\'");
            
            #line 20 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Settings.EmbeddedResourceUrl));
            
            #line default
            #line hidden
            this.Write("/html-view.js\'></script>\r\n    <script src=\'");
            
            #line 21 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Settings.EmbeddedResourceUrl));
            
            #line default
            #line hidden
            this.Write("/xregexp-all.js\'></script>\r\n\t<script src=\'");
            
            #line 22 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Settings.EmbeddedResourceUrl));
            
            #line default
            #line hidden
            this.Write("/mark.min.js\'></script>\r\n    <script src=\'");
            
            #line 23 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Settings.EmbeddedResourceUrl));
            
            #line default
            #line hidden
            this.Write("/calendar-viewer-application.js\'></script>\r\n    <style>");
            
            #line 24 "CalendarEventViewerTemplate.tt"
            // This project's own LocalStyles come after the shared styles and the viewer scripts.
            this.Write(this.ToStringHelper.ToStringWithCulture(Resources.LocalStyles));
            
            #line default
            #line hidden
            // The braces are written literally, since this text is not passed through
            // string formatting.
            this.Write("</style>\r\n\t<style id=\'scroll-style\' class=\'_osm-remove\'>::-webkit-scrollbar { width: " +
                    "");
            
            #line 25 "CalendarEventViewerTemplate.tt"
            // The same value sets both width and height, so 8 gives width: 8px and height: 8px.
            this.Write(this.ToStringHelper.ToStringWithCulture(ScrollbarLength));
            
            #line default
            #line hidden
            this.Write("px !important; height: ");
            
            #line 25 "CalendarEventViewerTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(ScrollbarLength));
            
            #line default
            #line hidden
            this.Write("px !important; }</style>\r\n</head>\r\n<body>\r\n\t<br />\r\n</body>\r\n</html>\r\n\r\n");
            // Returns all the text written to the base class buffer.
            return this.GenerationEnvironment.ToString();
        }

        #line 30 "CalendarEventViewerTemplate.tt"

        /// <summary>
        /// JSON text embedded in the page's initialization script.
        /// </summary>
        public string InitializationData { get; set; }
        
        /// <summary>
        /// Supplies EmbeddedResourceUrl and must be set before TransformText is called.
        /// </summary>
        public IGlobalSettings Settings { get; set; }

        /// <summary>
        /// Scrollbar width and height in CSS pixels.
        /// </summary>
        public double ScrollbarLength { get; set; }
        
        #line default
        #line hidden
    }
}
