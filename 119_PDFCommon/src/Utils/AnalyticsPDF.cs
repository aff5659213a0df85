/*
 * Turns UI selections and clicks into GA4 select_content events and page views whose content_type
 * is a slash-separated path. SelectObject derives a path from the selected object through
 * GetContentType and keeps it in the static ContentType. SelectProperty then prefixes that path to
 * a property name, so property events are sent only after a non-null selection.
 * RegisterClickAnalytics installs app-wide class handlers that report clicks by automation id,
 * gated on each click by a tag-manager flag. ConvertSaveExtensionKey is a small holder that
 * returns a fixed key string.
 */
using CommonServiceLocator;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using PDF.Controls.Annotations;
using PDF.Controls.Editing;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PDFCommon.Utils
{
    public class Analytics
    {
        /// <summary>
        /// Last path computed by SelectObject, shared by every caller; selecting null resets it to
        /// null, which silences SelectProperty until the next selection.
        /// </summary>
        private static string ContentType;

        public static void SelectObject(object selectedObject)
        {
            // Assigned before the null check so that a null selection clears the previous type
            // rather than leaving it in place.
            ContentType = GetContentType(selectedObject);

            if (ContentType == null)
                return;

            MSGA4Analytics.TrackEvent(SystemEvents.select_content,
                new Dictionary<string, object> { { "content_type", ContentType } });
        }

        public static void SelectProperty(string name)
        {
            if (ContentType == null)
                return;

            // For example, after an ImageEditor has been selected, name "Crop" is sent as
            // "Edit/Image/Crop".
            var parameterValue = $"{ContentType}/{name}";
            MSGA4Analytics.TrackEvent(SystemEvents.select_content,
                new Dictionary<string, object> { { "content_type", parameterValue } });
        }

        /// <summary>
        /// Class handlers run for every instance of the given type, and each call adds another set,
        /// so repeated calls would report each click more than once.
        /// </summary>
        public static void RegisterClickAnalytics()
        {
            EventManager.RegisterClassHandler(typeof(ButtonBase), ButtonBase.ClickEvent, new RoutedEventHandler(Button_Click));
            EventManager.RegisterClassHandler(typeof(MenuItem), MenuItem.ClickEvent, new RoutedEventHandler(MenuItem_Click));
            // DropDownButton is reported on any mouse button press in the tunneling preview phase
            // rather than on a Click event, through the same Button_Click path.
            EventManager.RegisterClassHandler(typeof(Fluent.DropDownButton), UIElement.PreviewMouseDownEvent, new RoutedEventHandler(Button_Click));
        }

        public static void PushWidgetEditPageView(string dialogName, WidgetEditView widgetEditView)
        {
            var type = GetWidgetEditViewType(widgetEditView);

            // For example, dialogName "Props" with a combo editor gives "Props/Combo"; dialogName
            // is also passed as the second argument.
            var pageName = $"{dialogName}/{type}";

            MSGA4Analytics.PushPageView(pageName, dialogName);
        }

        private static void Button_Click(object sender, RoutedEventArgs e)
        {
            // Every exception, including a failed cast of sender or a failure resolving the
            // tag-manager service, is swallowed so analytics never interrupts the click itself.
            try
            {
                if (!ShouldTrackButtonClicks())
                    return;

                string automationId = AutomationProperties.GetAutomationId((DependencyObject)sender);
                // Controls without an automation id are not reported.
                if (!string.IsNullOrEmpty(automationId))
                {
                    string value = "Button/" + automationId;
                    MSGA4Analytics.TrackEvent(SystemEvents.select_content,
                           new Dictionary<string, object> { { "content_type", value } });
                }
            }
            catch { }
        }

        private static void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ShouldTrackButtonClicks())
                    return;

                string automationId = AutomationProperties.GetAutomationId((DependencyObject)sender);
                if (!string.IsNullOrEmpty(automationId))
                {
                    string value = "MenuItem/" + automationId;
                    MSGA4Analytics.TrackEvent(SystemEvents.select_content,
                           new Dictionary<string, object> { { "content_type", value } });
                }
            }
            catch { }
        }

        private static bool ShouldTrackButtonClicks()
        {
            // Resolved on every click, so the result follows the current tag-manager value; a flag
            // that cannot be read counts as false.
            var boolProvider = ServiceLocator.Current.GetInstance<ITagManagerBoolProvider>();
            if (boolProvider.TryGetBool("ga4ShouldTrackButtonClicks", out var result))
                return result;

            return false;
        }

        /// <summary>
        /// Checks run in this order and the first true flag wins, so an editor with several flags
        /// set reports only the earliest; with none set the result is "Unknown".
        /// </summary>
        private static string GetWidgetEditViewType(WidgetEditView editView)
        {
            if (editView.IsComboWidget)
                return "Combo";

            if (editView.IsListWidget)
                return "List";

            if (editView.IsText)
                return "Text";

            if (editView.IsSignatureWidget)
                return "Signature";

            if (editView.IsCheckBox)
                return "CheckBox";

            if (editView.IsRadioButton)
                return "RadioButton";

            if (editView.IsButtonWidget)
                return "PushButton";

            return "Unknown";
        }

        /// <summary>
        /// Returns null only for null input; every other object gets a path, falling back to its
        /// bare runtime type name.
        /// </summary>
        private static string GetContentType(object selectedObject)
        {
            if (selectedObject == null)
                return null;

            string contentType = string.Empty;

            // Annotations
            if (selectedObject is AnnotationView annotationView)
            {
                // Fill Form
                if (selectedObject is WidgetEditView editView)
                {
                    // Edit views are caught before the WidgetView branch, and their suffix follows
                    // the flag order in GetWidgetEditViewType.
                    var editViewType = GetWidgetEditViewType(editView);
                    contentType = "EditForm/" + editViewType;
                    return contentType;
                }

                if (selectedObject is WidgetView)
                {
                    // A WidgetView that matches none of the listed widget types keeps this prefix
                    // and falls through to the annotation type name below.
                    contentType = "FillForm/";

                    if (selectedObject is ComboWidget) { contentType += "Combo"; return contentType; }

                    if (selectedObject is ListWidget) { contentType += "List"; return contentType; }

                    if (selectedObject is TextWidget) { contentType += "Text"; return contentType; }

                    if (selectedObject is SignatureWidget) { contentType += "Signature"; return contentType; }

                    if (selectedObject is ButtonWidget) { contentType += "Button"; return contentType; }
                }
                else if (selectedObject is MarkupAnnotationView)
                    contentType = "Markup/";

                // Gives "Markup/" plus the type name for markup annotations, or the bare type name
                // for any other annotation.
                contentType += annotationView.AnnotationType.Name;
                return contentType;
            }

            // Editing
            if (selectedObject is PageElementEditor)
            {
                contentType = "Edit/";
                if (selectedObject is ImageEditor) { contentType += "Image"; return contentType; }
                if (selectedObject is TextBlockEditor) { contentType += "Text"; return contentType; }
                if (selectedObject is PathEditor) { contentType += "Path"; return contentType; }
                // Editors other than the three known kinds are all reported as "Edit/Element".
                contentType += "Element";
                return contentType;
            }

            // contentType is still empty at this point, so the result is just the type name.
            contentType += selectedObject.GetType().Name;
            return contentType;
        }
    }

    /// <summary>
    /// Holds a key string supplied at construction and returns it unchanged from Key().
    /// </summary>
    public class ConvertSaveExtensionKey : ISaveExtensionKey
    {
        private readonly string key;

        public ConvertSaveExtensionKey(string key) => this.key = key;

        public string Key() => key;
    }
}
