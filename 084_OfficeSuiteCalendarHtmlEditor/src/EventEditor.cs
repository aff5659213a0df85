/*
 * Hosts the calendar event editor as an embedded Chromium browser inside a WPF control, building
 * on the mail HTML editor base. Construction takes a scheme registrator and global settings and
 * hooks Loaded and Unloaded. On load the control subscribes to its window's activation events,
 * makes itself the content provider and the interactions object, and picks the editor or viewer
 * context menu. Load resets the scheme handler factories for the request context, then navigates
 * to the create or edit page under the configured editor URL. The other public methods act on the
 * page by running JavaScript against window.application, encoding string arguments first.
 */
using CefSharp;
using CefSharp.WinForms;
using CommonServiceLocator;
using QuareFen.Core.Contracts;
using OfficeSuite.Calendar.HtmlEditor.Data;
using OfficeSuite.Calendar.HtmlEditor.Schemes;
using OfficeSuite.Cef;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Common.Interfaces;
using System;
using System.Windows;
using System.Windows.Input;

namespace OfficeSuite.Calendar.HtmlEditor
{
    public class EventEditor : OfficeSuite.Mail.Cef.HtmlEditor, IEventEditorInteractions 
    {
        /// <summary>
        /// Registered as a dependency property so Interactions can be bound. The default is null
        /// until Loaded assigns the editor itself.
        /// </summary>
        public static readonly DependencyProperty InteractionsProperty =
            DependencyProperty.Register(nameof(Interactions), typeof(IEventEditorInteractions), typeof(EventEditor), new PropertyMetadata(null));

        /// <summary>
        /// Parameterless constructor that resolves both dependencies from the global service
        /// locator, so the locator must be configured before the control is created.
        /// </summary>
        public EventEditor() : this(
            ServiceLocator.Current.GetInstance<IEventEditorSchemeRegistrator>(),
            ServiceLocator.Current.GetInstance<IGlobalSettings>())
        { }

        private EventEditor(IEventEditorSchemeRegistrator requestContextManager,
            IGlobalSettings settings)
        {
            this.settings = settings;

            // Loaded and Unloaded can fire more than once as the control enters and leaves the
            // visual tree, which is why window handlers are detached before they are attached
            // again.
            this.Loaded += CalendarEditor_Loaded;
            this.Unloaded += CalendarEditor_Unloaded;
            this.RequestContextManager = requestContextManager;
        }

        private void CalendarEditor_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = Window.GetWindow(this);
            // Drops handlers from any window tracked earlier, so a second Loaded does not
            // subscribe twice or keep a stale window referenced.
            DetachWindowHandlers();
            parent.Activated += Parent_ActivatedDeactivated;
            parent.Deactivated += Parent_ActivatedDeactivated;
            parentWindow = parent;

            this.ContentProvider = this;
            this.Interactions = this;

            // The editing menu is used only when the context is an EventEditorContext whose
            // CanEditContent is true. Any other context, including null, gets the viewer menu.
            BrowserContextMenu = (Context as EventEditorContext)?.CanEditContent == true ? EditorContextMenu : ViewerContextMenu;
        }

        private void CalendarEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            DetachWindowHandlers();
        }

        private void DetachWindowHandlers()
        {
            if (parentWindow != null)
            {
                parentWindow.Activated -= Parent_ActivatedDeactivated;
                parentWindow.Deactivated -= Parent_ActivatedDeactivated;
                parentWindow = null;
            }
        }

        private void Parent_ActivatedDeactivated(object sender, EventArgs e)
        {
            // Queued on the application dispatcher. The window is looked up again when the work
            // runs rather than taken from the sender.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var parent = Window.GetWindow(this);
                if (parent != null && WinFormsWebBrowser != null)
                {
                    var isActive = parent?.IsActive ?? false;
                    WinFormsWebBrowser.IsOwnerWindowActive = isActive;

                    // Focus moves into the browser only when the window itself holds keyboard
                    // focus and is active, so focus held by other controls is left alone.
                    if (Keyboard.FocusedElement == parent && isActive)
                    {
                        WinFormsWebBrowser.Focus();
                    }
                }
            });
        }

        public IEventEditorInteractions Interactions
        {
            get { return (IEventEditorInteractions)GetValue(InteractionsProperty); }
            set { SetValue(InteractionsProperty, value); }
        }

        /// <summary>
        /// The browser rejects file drops, is not activated on creation, and reports focus through
        /// OnBrowserGotFocus.
        /// </summary>
        protected override CefWebBrowser CreateBrowserControl(IRequestContext requestContext)
        {
            var browser = new HtmlEditorWinForms(requestContext)
            {
                AllowFileDrop = false
            };

            var focusHandler = new FocusHandler(OnBrowserGotFocus);
            browser.FocusHandler = focusHandler;
            browser.ActivateBrowserOnCreation = false;

            return browser;
        }

        /// <summary>
        /// Keeps WPF focus in step with the Chromium control by marking the WindowsFormsHost as the
        /// window's focused element, then asks commands to re-evaluate whether they can execute.
        /// </summary>
        private void OnBrowserGotFocus()
        {
            var parent = Window.GetWindow(this);
            FocusManager.SetFocusedElement(parent, WindowsFormsHost);
            CommandManager.InvalidateRequerySuggested();
        }

        protected override void Load(object context)
        {
            // Scheme handlers are reset with the current zoom level before navigating, so the
            // pages requested next are served for this context.
            RequestContextManager.ResetSchemeHandlerFactories(new BrowserContext { ZoomLevel = ZoomLevel }, RequestContext, context);

            // A context that is not an EventEditorContext, or has no ComponentIdentifier, opens
            // the create page; otherwise the edit page opens. For example, the edit case loads
            // EventEditorUrl + "/" + EventEditorEditEvent.
            var path = ((context as EventEditorContext)?.ComponentIdentifier == null)
                ? settings.EventEditorCreateEvent
                : settings.EventEditorEditEvent;

            WinFormsWebBrowser.LoadWhenInitialized(settings.EventEditorUrl + "/" + path);
        }

        public DateTime? GetLastChangeDate()
        {
            DateTime? parsedDateTime = null;
            try
            {
                // Reads the page value synchronously, waiting up to three seconds. An empty or
                // null result leaves the return value null.
                var result = WinFormsWebBrowser.EvaluateScript<string>("(function() { return window.application.editorContentLastChangedDate })()", TimeSpan.FromSeconds(3));
                if (!string.IsNullOrEmpty(result))
                {
                    // A parse failure or a script error is logged, and null is returned.
                    parsedDateTime = DateTime.Parse(result);
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex);
            }

            return parsedDateTime;
        }

        public void NotifyAccountChange(string accountGuid)
        {
            try
            {
                // The account id is encoded as JavaScript string content before being placed
                // inside the single quotes.
                ExecuteScriptAsync($"(function(){{window.application.changeCurrentAccount('{JavascriptStringEncoder.JavaScriptStringEncode(accountGuid)}');}})()");
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex);
            }
        }

        protected override void ExecuteCommand(string commandName, string commandParameter = null)
        {
            // commandParameter is inserted as a raw JavaScript expression without quotes, so
            // callers must pass a valid literal. Null becomes the literal null.
            var javascript = $@"window.application.htmlView.execCommand('{commandName}', {commandParameter ?? "null"})";

            ExecuteJavascript(javascript);
        }

        public void InsertCidImage(string cid)
        {
            try
            {
                // The content id is encoded before being quoted. Failures are logged and not
                // rethrown.
                ExecuteScriptAsync(@"(function(){ window.application.insertCidImage('" + JavascriptStringEncoder.JavaScriptStringEncode(cid) + ($"'); }})()"));
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex);
            }
        }

        public void InsertBase64Image(string base64DataUrl)
        {
            try
            {
                // The data URL is encoded before being quoted. Failures are logged and not
                // rethrown.
                ExecuteScriptAsync(@"(function(){ window.application.insertBase64Image('" + JavascriptStringEncoder.JavaScriptStringEncode(base64DataUrl) + ($"'); }})()"));
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex);
            }
        }

        public IBrowserContextMenu EditorContextMenu { get; set; }
        public IBrowserContextMenu ViewerContextMenu { get; set; }

        private readonly IGlobalSettings settings;
        private Window parentWindow;

        public void RemoveTeamsSignature()
        {
            // Guarded on window.application, so the call does nothing in the page if the
            // application object is not yet defined.
            ExecuteScriptAsync("if (window.application) { window.application.removeTeamsSignature(); }");
        }

        public void AddTeamsSignature(string html)
        {
            // The signature HTML is encoded as JavaScript string content and passed inside single
            // quotes, under the same window.application guard.
            ExecuteScriptAsync("if (window.application) { window.application.addTeamsSignature('" + JavascriptStringEncoder.JavaScriptStringEncode(html) + "'); }");
        }
    }
}
