/*
 * Hosts a Chromium-based HTML editing page inside a WPF control and turns toolbar commands,
 * clipboard pastes, link edits and spell-check settings into JavaScript calls on
 * window.application and its htmlView object. On Loaded it hooks the WinForms browser's drag, key,
 * focus, drop and loading events and registers four .NET objects with the browser's JavaScript
 * object repository; Unloaded removes the hooks and the registrations. The page uses those objects
 * to report formatting state and language-detection needs. Formatting state is copied into
 * EditorStyle and re-raised, and command availability is refreshed on the WPF dispatcher. Most
 * editing actions go through ExecuteCommand, which builds an execCommand call for the focused
 * frame, so callers must pass parameters that are already quoted and encoded. Spell-check
 * preferences are written to the CEF request context on the CEF UI thread, and the page is then
 * asked to re-check its text.
 */
#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CefSharp;
using QuareFen.Formats.Rtf;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OfficeSuite.Cef;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.Cef.Commands;
using OfficeSuite.Mail.Cef.Interfaces;
using OfficeSuite.Mail.Cef.Rtf;
using OfficeSuite.Mail.Common.EventArguments;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.SpellCheck;
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using KeyEventArgs = OfficeSuite.Cef.KeyEventArgs;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using ILogger = OfficeSuite.Framework.ILogger;
using CefFocusEventArgs = OfficeSuite.Cef.FocusEventArgs;

namespace OfficeSuite.Mail.Cef
{
    /// <summary>
    /// Abstract base whose command objects, bridge objects and events connect the hosted editing
    /// page with WPF; it can't be instantiated directly.
    /// </summary>
    public abstract class HtmlEditor : HtmlView, IContentProvider
    {
        /// <summary>
        /// Registered with the page as commandStateNotifications; its CommandsStateChanged event
        /// drives CommandStateNotification_CommandsStateChanged, which rebuilds EditorStyle.
        /// </summary>
        protected CommandStateNotifications CommandStateNotification { get; } = new CommandStateNotifications();

        /// <summary>
        /// Registered with the page as popupShownNotification; the handler attached in the
        /// constructor has an empty body.
        /// </summary>
        protected PopupShownNotification PopupShownNotification { get; } = new PopupShownNotification();

        /// <summary>
        /// Built in the constructor so that it already exists when HtmlEditor_Loaded registers it
        /// with the page as hostCommands.
        /// </summary>
        private HostCommands HostCommands { get; }

        /// <summary>
        /// Set once the Cut and Paste bindings are on the owner window, so later Loaded events or
        /// RegisterCommands calls don't add a second pair.
        /// </summary>
        private bool commandsRegistered;

        /// <summary>
        /// Reads the editorHtmlContent property of window.application; shared by GetContent and
        /// GetContentAsync so both return the same value.
        /// </summary>
        private const string getContentStringJavascript = @"(function() { return window.application.editorHtmlContent })()";

        /// <summary>
        /// Assigned only after all command objects are built; EditLinkCommand and InsertLinkCommand
        /// receive the constructor argument directly instead.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// HandleClipboardData uses it to read the RTF, image and text contents and to rewrite the
        /// clipboard as plain text.
        /// </summary>
        private readonly IClipboard clipboard;

        #region Properties 

        /// <summary>
        /// Listing all the files dragged on Host.
        /// </summary>
        private IEnumerable<string> fileListDragOver = new List<string>();

        /// <summary>
        /// Replaced with a new instance, not changed in place, each time the page reports a
        /// formatting state; it holds default values until the first report.
        /// </summary>
        public EditorStyle EditorStyle { get; set; } = new EditorStyle();

        #endregion

        #region Events

        /// <summary>
        /// Raised with the page's raw state arguments after EditorStyle has already been replaced,
        /// so handlers can read either one.
        /// </summary>
        public event EventHandler<CommandsStateEventArgs>? CommandStateChanged;

        /// <summary>
        /// Carries the file list stored by the last FileListDragStart from the browser.
        /// </summary>
        public event EventHandler<FileListDroppedEventArgs> FileListDropped;

        public event EventHandler<EventArgs> ImagePasted;

        public event EventHandler ContentLoaded;

        public event EventHandler<KeyEventArgs> KeyEvent;

        public event EventHandler<EventArgs> FocusAcquired;

        /// <summary>
        /// Forwarded unchanged from the browser's MailMessagesDropped event while the control is
        /// loaded.
        /// </summary>
        public event EventHandler<MailMessageListDroppedEventArgs> MailMessagesDropped;
        public event EventHandler<AccountItemsPastedEventArgs> MailMessagesPasted;
        public event EventHandler<AccountItemsPastedEventArgs> MailMessagePartsPasted;

        public event EventHandler EmptyClipboardPasted;

        public event EventHandler EditorInitialized;

        /// <summary>
        /// Raised on the WPF dispatcher when the page requests language detection through
        /// eventNotifications.
        /// </summary>
        public event EventHandler NeedLanguageDetection;
        /// <summary>
        /// A handler that sets Handled stops the built-in RTF handling in HandleClipboardData.
        /// </summary>
        public event EventHandler<ClipboardDataAvailableEventArgs> ClipboardDataAvailable;

        #endregion

        #region DependencyProperties 

        public static readonly DependencyProperty ContentProviderProperty =
            DependencyProperty.Register(
                nameof(ContentProvider),
                typeof(IContentProvider),
                typeof(HtmlEditor),
                new PropertyMetadata(null));

        public IContentProvider ContentProvider
        {
            get => (IContentProvider)GetValue(ContentProviderProperty);
            set => SetValue(ContentProviderProperty, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Subscribes to its own notification objects and lifecycle events first, then creates one
        /// command object per editing action, each built with this editor.
        /// </summary>
        protected HtmlEditor(ILogger logger, IClipboard clipboard)
        {
            this.CommandStateNotification.CommandsStateChanged += CommandStateNotification_CommandsStateChanged;
            this.PopupShownNotification.PopupShown += PopupShownNotification_PopupShown;
            this.KeyEvent += MailEditor_KeyEvent;
            this.Loaded += HtmlEditor_Loaded;
            this.Unloaded += HtmlEditor_Unloaded;
            this.EventNotifications.NeedLanguageDetection += EventNotifications_NeedLanguageDetection;

            this.HostCommands = new HostCommands(this);
            this.ToggleBoldCommand = new ToggleBoldCommand(this);
            this.ToggleItalicCommand = new ToggleItalicCommand(this);
            this.ToggleStrikethroughCommand = new ToggleStrikethroughCommand(this);
            this.ToggleUnderlineCommand = new ToggleUnderlineCommand(this);
            this.ToggleUnorderedListCommand = new ToggleUnorderedListCommand(this);
            this.ClearListCommand = new ClearListCommand(this);
            this.ToggleOrderedListCommand = new ToggleOrderedListCommand(this);
            this.ToggleAlignCenterCommand = new ToggleAlignCenterCommand(this);
            this.ToggleAlignLeftCommand = new ToggleAlignLeftCommand(this);
            this.ToggleAlignRightCommand = new ToggleAlignRightCommand(this);
            this.ToggleJustifyCommand = new ToggleJustifyCommand(this);
            this.SetFontSizeCommand = new ChangeFontSizeCommand(this);
            this.ChangeFontFamilyCommand = new ChangeFontFamilyCommand(this);
            this.ChangeForeColorCommand = new ChangeForeColorCommand(this);
            this.ChangeHighlightColorCommand = new ChangeHighlightColorCommand(this);
            this.UndoCommand = new UndoCommand(this);
            this.RedoCommand = new RedoCommand(this);
            this.ReplaceMisspellingCommand = new ReplaceMisspellingCommand(this);
            this.CutCommand = new CutCommand(this);
            this.PasteCommand = new PasteCommand(this);
            this.ToggleFlowDirectionCommand = new ToggleFlowDirectionCommand(this);
            this.SetFlowDirectionCommand = new SetFlowDirectionCommand(this);
            this.AddWordToDictionaryCommand = new AddWordToDictionaryCommand(this);
            this.ClearFormattingCommand = new ClearFormattingCommand(this);
            this.RemoveLinkCommand = new RemoveLinkCommand(this);
            this.EditLinkCommand = new EditLinkCommand(logger, this);
            this.InsertLinkCommand = new InsertLinkCommand(logger, this);
            this.ToggleCodeViewCommand = new ToggleCodeViewCommand(this);
            this.IncreaseIndentCommand = new IncreaseIndentCommand(this);
            this.DecreaseIndentCommand = new DecreaseIndentCommand(this);

            this.logger = logger;
            this.clipboard = clipboard;
        }

        /// <summary>
        /// Lets the control be created without arguments by resolving the logger and clipboard from
        /// the global service locator.
        /// </summary>
        protected HtmlEditor() : this(ServiceLocator.Current.GetInstance<ILogger>(), ServiceLocator.Current.GetInstance<IClipboard>())
        {
        }

        #endregion

        #region Commands 

        public UndoCommand UndoCommand { get; private set; }

        public RedoCommand RedoCommand { get; private set; }

        public ToggleBoldCommand ToggleBoldCommand { get; private set; }

        public ToggleItalicCommand ToggleItalicCommand { get; private set; }

        public ToggleStrikethroughCommand ToggleStrikethroughCommand { get; private set; }

        public ToggleUnderlineCommand ToggleUnderlineCommand { get; private set; }

        public ToggleUnorderedListCommand ToggleUnorderedListCommand { get; private set; }

        public ToggleOrderedListCommand ToggleOrderedListCommand { get; private set; }

        public ClearListCommand ClearListCommand { get; private set; }

        public ToggleAlignCenterCommand ToggleAlignCenterCommand { get; private set; }

        public ToggleAlignLeftCommand ToggleAlignLeftCommand { get; private set; }

        public ToggleAlignRightCommand ToggleAlignRightCommand { get; private set; }

        public ToggleJustifyCommand ToggleJustifyCommand { get; private set; }

        public ChangeFontSizeCommand SetFontSizeCommand { get; private set; }

        public ChangeFontFamilyCommand ChangeFontFamilyCommand { get; private set; }

        public ChangeForeColorCommand ChangeForeColorCommand { get; private set; }

        public ChangeHighlightColorCommand ChangeHighlightColorCommand { get; private set; }

        public ReplaceMisspellingCommand ReplaceMisspellingCommand { get; private set; }

        public CutCommand CutCommand { get; private set; }

        public PasteCommand PasteCommand { get; private set; }

        public AddWordToDictionaryCommand AddWordToDictionaryCommand { get; private set; }

        public ToggleFlowDirectionCommand ToggleFlowDirectionCommand { get; private set; }

        public SetFlowDirectionCommand SetFlowDirectionCommand { get; private set; }

        public ClearFormattingCommand ClearFormattingCommand { get; private set; }

        public RemoveLinkCommand RemoveLinkCommand { get; private set; }

        public EditLinkCommand EditLinkCommand { get; private set; }

        public InsertLinkCommand InsertLinkCommand { get; private set; }

        public ToggleCodeViewCommand ToggleCodeViewCommand { get; private set; }
        public IncreaseIndentCommand IncreaseIndentCommand { get; private set; }
        public DecreaseIndentCommand DecreaseIndentCommand { get; private set; }

        #endregion

        /// <summary>
        /// Also called by HandleClipboardData when an RTF paste falls back and the clipboard holds
        /// an image.
        /// </summary>
        internal void RaiseImagePasted()
        {
            this.ImagePasted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fires only if a drag start recorded files, and the list is reset afterwards, so a later
        /// drop without a new FileListDragStart raises nothing. Example: a drag of two files stores
        /// two paths, the drop raises one event holding both, and the stored list becomes empty.
        /// </summary>
        internal void RaiseFileListDropped()
        {
            if (fileListDragOver.Count() > 0)
            {
                FileListDropped?.Invoke(this, new FileListDroppedEventArgs
                {
                    DroppedFiles = fileListDragOver.ToArray()
                });
                fileListDragOver = new List<string>();
            }
        }

        /// <summary>
        /// An empty sequence raises nothing. The sequence is enumerated once by Count and again by
        /// ToArray, so a lazy sequence is evaluated twice.
        /// </summary>
        internal void RaiseOsmMessagePasted(IEnumerable<KeyValuePair<int, ulong>> items)
        {
            if (items.Count() > 0)
            {
                MailMessagesPasted?.Invoke(this, new AccountItemsPastedEventArgs
                {
                    Items = items.ToArray()
                });
            }
        }

        /// <summary>
        /// Same rule as RaiseOsmMessagePasted, but raises MailMessagePartsPasted.
        /// </summary>
        internal void RaiseOsmMessagePartsPasted(IEnumerable<KeyValuePair<int, ulong>> items)
        {
            if (items.Count() > 0)
            {
                MailMessagePartsPasted?.Invoke(this, new AccountItemsPastedEventArgs
                {
                    Items = items.ToArray()
                });
            }
        }

        internal void RaiseEmptyClipboardPasted()
        {
            EmptyClipboardPasted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Subscribers see the format first; the editor runs its own handling only when no
        /// subscriber set Handled.
        /// </summary>
        internal void RaiseClipboardDataAvailable(string format)
        {
            var args = new ClipboardDataAvailableEventArgs(format);
            ClipboardDataAvailable?.Invoke(this, args);
            if (!args.Handled)
            {
                HandleClipboardData(format);
            }
        }

        /// <summary>
        /// Acts only on the "rtf" format; any other format falls through with no effect.
        /// </summary>
        private void HandleClipboardData(string format)
        {
            if (format == "rtf")
            {
                var text = this.clipboard.GetText(TextDataFormat.Rtf);

                RtfToHtmlConvertor rtfConvertor = new RtfToHtmlConvertor();

                // Stays empty when Convert throws, and that empty value is what triggers the
                // fallback below.
                string convertedText = string.Empty;
                try
                {
                    // The converted HTML is JavaScript-string encoded and inserted inside single
                    // quotes through window.application.insertHtml; the guard skips the call while
                    // the page has no application object.
                    convertedText = rtfConvertor.Convert(text);
                    string encodedHtml = JavascriptStringEncoder.JavaScriptStringEncode(convertedText);
                    ExecuteScriptAsync($"if (window.application) {{ window.application.insertHtml('{encodedHtml}'); }}");
                }
                catch (Exception ex)
                {
                    this.logger.LogWarn("Pasting RTF failed");
                    this.logger.LogError(ex);
                }
                
                // Fallback to classic paste in case Rtf conversion fails 
                if (string.IsNullOrWhiteSpace(convertedText))
                {
                    // The fallback also runs when conversion succeeds but yields only whitespace.
                    // It does not run if conversion succeeded and the encode or the script call
                    // then threw, because convertedText is non-empty at that point.
                    try
                    {
                        // An image takes precedence over text and is left to ImagePasted
                        // subscribers instead of being pasted into the page.
                        if (this.clipboard.ContainsImage())
                        {
                            RaiseImagePasted();
                        }
                        else if (this.clipboard.ContainsText())
                        {
                            // Replaces the clipboard with its own plain text, which drops the RTF,
                            // before the browser is asked to paste with keepFormatting set to
                            // true.
                            clipboard.SetText(this.clipboard.GetText(TextDataFormat.Text));
                            Paste(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex);
                    }
                }
            }
        }

        internal void RaiseEditorInitialized()
        {
            EditorInitialized?.Invoke(this, EventArgs.Empty);
        }

        private void PopupShownNotification_PopupShown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Re-raised through the WPF dispatcher so subscribers run on the UI thread, whichever
        /// thread delivered the page's notification.
        /// </summary>
        private void EventNotifications_NeedLanguageDetection(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(
                () =>
                {
                    NeedLanguageDetection?.Invoke(this, e);
                });
        }

        #region Event handlers

        /// <summary>
        /// Reverses the browser half of HtmlEditor_Loaded: it detaches the five browser handlers
        /// and unregisters every bound JavaScript object, so the next Loaded can register the same
        /// names again.
        /// </summary>
        private void HtmlEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.WinFormsWebBrowser is HtmlEditorWinForms browser)
            {
                browser.FileListDragStart -= Editor_FileListDragStart;
                browser.LoadingStateChanged -= Editor_LoadingStateChanged;
                browser.KeyEvent -= Editor_KeyEvent;
                browser.FocusAcquired -= Editor_FocusAcquired;
                browser.MailMessagesDropped -= Editor_MailMessagesDropped;
                browser.JavascriptObjectRepository?.UnRegisterAll();
            }
        }

        /// <summary>
        /// Runs on every Loaded event. Browser hooks and bound objects are added only when the
        /// hosted browser is an HtmlEditorWinForms, and the four strings passed to Register are the
        /// global names under which the page reaches these objects.
        /// </summary>
        private void HtmlEditor_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.WinFormsWebBrowser is HtmlEditorWinForms browser)
            {
                browser.FileListDragStart += Editor_FileListDragStart;
                browser.LoadingStateChanged += Editor_LoadingStateChanged;
                browser.KeyEvent += Editor_KeyEvent;
                browser.FocusAcquired += Editor_FocusAcquired;
                browser.MailMessagesDropped += Editor_MailMessagesDropped;
                
                browser.JavascriptObjectRepository.Register("commandStateNotifications", this.CommandStateNotification, null);
                browser.JavascriptObjectRepository.Register("popupShownNotification", this.PopupShownNotification, null);
                browser.JavascriptObjectRepository.Register("hostCommands", this.HostCommands, null);
                browser.JavascriptObjectRepository.Register("eventNotifications", this.EventNotifications, null);
            }

            var window = Window.GetWindow(this);
            if (window != null)
            {
                // Removing before adding keeps exactly one subscription for each window event,
                // even when Loaded fires more than once.
                window.Activated -= Parent_ActivatedDeactivated;
                window.Activated += Parent_ActivatedDeactivated;
                window.Deactivated -= Parent_ActivatedDeactivated;
                window.Deactivated += Parent_ActivatedDeactivated;

                // Seeds the browser's active flag with the window's current state, because the
                // Activated and Deactivated handlers only report changes made after this point.
                WinFormsWebBrowser.IsOwnerWindowActive = window.IsActive;
            }

            // Called here because Window.GetWindow only finds the owner once the control is in the
            // visual tree; before that RegisterCommands adds no bindings.
            RegisterCommands();
        }

        /// <summary>
        /// Defers to the dispatcher and looks up the owner again when the work runs, so it uses the
        /// state at that moment. The browser gets focus only when keyboard focus is on the window
        /// itself and the window is active; on deactivation only the flag changes.
        /// </summary>
        private void Parent_ActivatedDeactivated(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var owner = Window.GetWindow(this);

                if (owner != null && WinFormsWebBrowser != null)
                {
                    bool isActive = owner?.IsActive ?? false;

                    WinFormsWebBrowser.IsOwnerWindowActive = isActive;

                    var focusedItem = Keyboard.FocusedElement;
                    if (focusedItem == owner)
                    {
                        if (isActive)
                        {
                            WinFormsWebBrowser.Focus();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Stores the dragged paths until RaiseFileListDropped consumes them; a later drag start
        /// overwrites them.
        /// </summary>
        private void Editor_FileListDragStart(object sender, FileListDragStartEventArgs e)
        {
            fileListDragOver = e.Files;
        }

        private void Editor_MailMessagesDropped(object sender, MailMessageListDroppedEventArgs e)
        {
            this.MailMessagesDropped?.Invoke(this, e);
        }

        private void Editor_FocusAcquired(object sender, EventArgs e)
        {
            this.FocusAcquired?.Invoke(this, e);
        }

        #endregion

        /// <summary>
        /// Synchronous evaluation, with a three-second timeout, of the page's
        /// window.application.editorGetSelection value.
        /// </summary>
        public string GetSelection()
        {
            return this.WinFormsWebBrowser.EvaluateScript<string>(@"(function() { return window.application.editorGetSelection })()", TimeSpan.FromSeconds(3));
        }
        /// <summary>
        /// These selection helpers run without waiting for a result, and their scripts do nothing
        /// while the page has no htmlView.
        /// </summary>
        public void SaveSelection()
        {
            ExecuteScriptAsync("if (window.application && window.application.htmlView) { window.application.htmlView.saveSelection(); }");
        }

        public void ClearSelection()
        {
            ExecuteScriptAsync("if (window.application && window.application.htmlView) { window.application.htmlView.clearSelection(); }");
        }

        public void RestoreSelection()
        {
            ExecuteScriptAsync("if (window.application && window.application.htmlView) { window.application.htmlView.restoreSelection(); }");
        }

        public void ClearFormatting()
        {
            ExecuteScriptAsync("if (window.application && window.application.htmlView) { window.application.htmlView.clearFormatting(); }");
        }

        /// <summary>
        /// Both strings are JavaScript-string encoded before going inside single quotes, so quotes
        /// or line breaks in the text can't end the literal. The bool becomes the JavaScript
        /// literal true or false through ToLower; for example, canChangeText false is passed as
        /// false.
        /// </summary>
        public void ExecuteInsertLink(string text, string href, bool canChangeText)
        {
            string encodedText = JavascriptStringEncoder.JavaScriptStringEncode(text);
            string encodedHref = JavascriptStringEncoder.JavaScriptStringEncode(href);
            ExecuteScriptAsync($"if (window.application && window.application.htmlView) {{ window.application.htmlView.insertLink('{encodedText}', '{encodedHref}', {canChangeText.ToString().ToLower()}); }}");
        }

        /// <summary>
        /// Uses the same encoding as ExecuteInsertLink and passes isTextEdited as the third
        /// argument of updateLink.
        /// </summary>
        public void ExecuteUpdateLink(string text, string href, bool isTextEdited)
        {
            string encodedText = JavascriptStringEncoder.JavaScriptStringEncode(text);
            string encodedHref = JavascriptStringEncoder.JavaScriptStringEncode(href);
            ExecuteScriptAsync($"if (window.application && window.application.htmlView) {{ window.application.htmlView.updateLink('{encodedText}', '{encodedHref}', {isTextEdited.ToString().ToLower()}); }}");
        }

        public void ExecuteRemoveLink()
        {
            ExecuteScriptAsync("if (window.application && window.application.htmlView) { window.application.htmlView.removeLink(); }");
        }

        /// <summary>
        /// Evaluated with a three-second limit; when there is no htmlView, the script yields false
        /// instead of the page's answer.
        /// </summary>
        public Task<CanChangeTextOnLinkInsertResult> CanChangeTextOnLinkInsertAsync()
        {
            return this.EvaluateScriptAsync<CanChangeTextOnLinkInsertResult>(
                "(function() { if (window.application && window.application.htmlView) return window.application.htmlView.canChangeTextOnLinkInsert(); else return false; })()",
                TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// Observes for browser loading.
        /// Once browser is fully loaded we can register the commands to the parent windows.
        /// Registering the commands once all the elements are available prevents exceptions from being thrown.
        /// </summary>
        protected override void RegisterCommands()
        {
            // The base registration runs on every call; only the Cut and Paste bindings below are
            // guarded by commandsRegistered.
            base.RegisterCommands();
            var window = Window.GetWindow(this);
            // If no window is found, the flag stays false, so a later call made after the control
            // is attached still adds the bindings.
            if (window != null && !commandsRegistered)
            {
                commandsRegistered = true;
                //RegisterCommands - related to Platform only 
                window.CommandBindings.Add(new CommandBinding(
                    ApplicationCommands.Cut,
                    (sender, e) => CutCommand.Execute(e.Parameter),
                    (sender, e) => e.CanExecute = CutCommand.CanExecute(e.Parameter)));

                // Together with the Cut binding above, this routes ApplicationCommands raised
                // anywhere in the window to the editor's own command objects, which decide both
                // Execute and CanExecute.
                window.CommandBindings.Add(new CommandBinding(
                    ApplicationCommands.Paste,
                    (sender, e) => PasteCommand.Execute(e.Parameter),
                    (sender, e) => e.CanExecute = PasteCommand.CanExecute(e.Parameter)));
            }
        }

        #region Copy/Paste

        /// <summary>
        /// Starts PasteAsync without awaiting it and hands the returned task to Forget along with
        /// the logger.
        /// </summary>
        internal void Paste(bool keepFormatting)
        {
            this.PasteAsync(keepFormatting).Forget(this.logger);
        }

        /// <summary>
        /// Waits for FocusBrowserAsync to complete before telling the browser to paste, so the
        /// steps always run in the order focus, then paste.
        /// </summary>
        internal async Task PasteAsync(bool keepFormatting)
        {
            await this.FocusBrowserAsync();
            WinFormsWebBrowser.Paste(keepFormatting);
        }

        /// <summary>
        /// Null or empty words are ignored instead of being passed to the browser;
        /// ExecuteAddWordToDictionary below follows the same rule.
        /// </summary>
        internal void ExecuteReplaceMisspelling(string word)
        {
            if (!string.IsNullOrEmpty(word))
            {
                WinFormsWebBrowser.ReplaceMisspelling(word);
            }
        }

        internal void ExecuteAddWordToDictionary(string word)
        {
            if (!string.IsNullOrEmpty(word))
            {
                WinFormsWebBrowser.AddWordToDictionary(word);
            }
        }

        #endregion

        #region Shortcut notifications

        private void MailEditor_KeyEvent(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// The page reports Justify flags, and these map onto the Align properties of EditorStyle,
        /// with JustifyFull becoming Justify. CommandStateChanged is raised on the thread that
        /// delivered the notification, while the copy and paste command updates are queued on the
        /// WPF dispatcher.
        /// </summary>
        private void CommandStateNotification_CommandsStateChanged(object sender, CommandsStateEventArgs e)
        {
            this.EditorStyle = new EditorStyle
            {
                Bold = e.Bold,
                Italic = e.Italic,
                Strikethrough = e.Strikethrough,
                Underline = e.Underline,
                OrderedList = e.OrderedList,
                UnorderedList = e.UnorderedList,
                AlignCenter = e.JustifyCenter,
                Justify = e.JustifyFull,
                AlignLeft = e.JustifyLeft,
                AlignRight = e.JustifyRight,
                FontSize = e.FontSize,
                FontName = e.FontName,
                ForeColor = e.ForeColor,
                HighlightColor = e.HighlightColor
            };
            this.CommandStateChanged?.Invoke(this, e);

            Application.Current.Dispatcher.InvokeAsync(
                () =>
                {
                    // HasSelection sets CopyCommand's availability. InvalidateRequerySuggested
                    // then makes WPF re-check routed command bindings, including the window's Cut
                    // and Paste bindings.
                    CopyCommand.HasSelection = e.HasSelection;
                    CopyCommand.RaiseCanExecuteChanged();
                    PasteCommand.RaiseCanExecuteChanged();
                    CommandManager.InvalidateRequerySuggested();
                });
        }

        #endregion

        #region Key events - handling shortcuts 

        private void Editor_KeyEvent(object sender, KeyEventArgs e)
        {
            this.KeyEvent?.Invoke(this, e);
        }
        #endregion

        /// <summary>
        /// Only the change to not-loading raises ContentLoaded, dispatched to the UI thread, so
        /// each completed load raises it once.
        /// </summary>
        private void Editor_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (!e.IsLoading)
            {
                Application.Current.Dispatcher.InvokeAsync(
                () =>
                {
                    this.ContentLoaded?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        #region Commands Execute

        /// <summary>
        /// This wrapper and the ones below it differ only in the command name passed to
        /// execCommand; those that send no parameter make the page receive null.
        /// </summary>
        public void SaveUndoStep()
        {
            ExecuteCommand("saveUndoStep");
        }

        internal void ExecuteToggleBold()
        {
            ExecuteCommand("toggleBold");
        }

        internal void ExecuteToggleCodeView()
        {
            ExecuteCommand("toggleCodeView");
        }

        internal void ToggleStrikethrough()
        {
            ExecuteCommand("toggleStrikethrough");
        }

        internal void ToggleItalic()
        {
            ExecuteCommand("toggleItalic");
        }

        internal void ToggleUnderline()
        {
            ExecuteCommand("toggleUnderline");
        }

        internal void ToggleOrderedList()
        {
            ExecuteCommand("toggleOrderedList");
        }

        internal void ToggleUnorderedList()
        {
            ExecuteCommand("toggleUnorderedList");
        }

        internal void ToggleJustifyCenter()
        {
            ExecuteCommand("toggleJustifyCenter");
        }

        internal void ToggleJustifyFull()
        {
            ExecuteCommand("toggleJustifyFull");
        }

        internal void ToggleJustifyLeft()
        {
            ExecuteCommand("toggleJustifyLeft");
        }

        internal void ToggleJustifyRight()
        {
            ExecuteCommand("toggleJustifyRight");
        }

        public void ToggleParagraphRight()
        {
            ExecuteCommand("toggleParagraphRight");
        }

        public void ToggleParagraphLeft()
        {
            ExecuteCommand("toggleParagraphLeft");
        }

        public void ExecuteToggleFlowDirection()
        {
            ExecuteCommand("toggleFlowDirection");
        }

        /// <summary>
        /// The value is encoded and wrapped in single quotes here because ExecuteCommand inserts
        /// parameters as a JavaScript expression exactly as given. Example: rtl produces
        /// execCommand('setFlowDirection', 'rtl').
        /// </summary>
        public void ExecuteSetFlowDirection(string flowDirection)
        {
            ExecuteCommand("setFlowDirection", "'" + JavascriptStringEncoder.JavaScriptStringEncode(flowDirection) + "'");
        }

        internal void ExecuteUndo()
        {
            ExecuteCommand("undo");
        }

        internal void ExecuteRedo()
        {
            ExecuteCommand("redo");
        }

        /// <summary>
        /// Builds window.application.htmlView.execCommand(name, parameter). A null parameter
        /// becomes the literal null, and any other value is inserted as given, so string arguments
        /// must arrive quoted and encoded. The command name is not encoded; every caller in this
        /// class passes a fixed literal.
        /// </summary>
        protected virtual void ExecuteCommand(string commandName, string commandParameter = null)
        {
            string script = $"window.application.htmlView.execCommand('{commandName}', {commandParameter ?? "null"})";
            ExecuteJavascript(script);
        }

        /// <summary>
        /// The script runs only once the browser is initialized; calls made earlier are dropped
        /// without an error. Any exception is logged through the Logger property instead of being
        /// thrown to the caller.
        /// </summary>
        protected void ExecuteJavascript(string javascript)
        {
            try
            {
                if (WinFormsWebBrowser.IsBrowserInitialized)
                {
                    using (var frame = WinFormsWebBrowser.GetFocusedFrame())
                    {
                        frame.ExecuteJavaScriptAsync(javascript, frame.Url, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger?.LogError(ex);
            }
        }

        /// <summary>
        /// Packs the size and snapshot flag into JSON, with camel-case names and HTML-sensitive
        /// characters escaped, then sends the whole JSON text as one quoted string for the page to
        /// parse. Example: 12 and true give {"fontSize":"12pt","takeSnapshot":true}. The number is
        /// formatted with the current culture.
        /// </summary>
        internal void SetFontSize(float fontSize, bool takeSnapshot)
        {
            var jsonFontSizeParams = new
            {
                fontSize = $"{fontSize}pt",
                takeSnapshot
            };

            var serializeOptions = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                StringEscapeHandling = StringEscapeHandling.EscapeHtml
            };

            var json = JsonConvert.SerializeObject(jsonFontSizeParams, serializeOptions);
            ExecuteCommand("setFontSize", "'" + JavascriptStringEncoder.JavaScriptStringEncode(json) + "'");
        }

        /// <summary>
        /// Sends the FontFamily's Source, which may be a comma-separated fallback list, as one
        /// encoded string.
        /// </summary>
        internal void SetFontFamily(System.Windows.Media.FontFamily fontFamily)
        {
            ExecuteCommand("setFontFamily",
                "'" + JavascriptStringEncoder.JavaScriptStringEncode(fontFamily.Source) + "'");
        }

        /// <summary>
        /// Both color setters send #RRGGBB from ToHtmlHexColorString, so alpha is dropped, and the
        /// hex digits need no encoding.
        /// </summary>
        internal void ChangeForeColor(System.Windows.Media.Color color)
        {
            ExecuteCommand("setForegroundColor", "'" + ToHtmlHexColorString(color) + "'");
        }

        internal void ChangeHighlightColor(System.Windows.Media.Color color)
        {
            ExecuteCommand("setBackgroundColor", "'" + ToHtmlHexColorString(color) + "'");
        }

        /// <summary>
        /// Unlike ExecuteCommand, this goes through ExecuteScriptAsync and the application-level
        /// insertHtml, and is guarded for a page that has no window.application.
        /// </summary>
        internal void InsertHtml(string html)
        {
            ExecuteScriptAsync($"if (window.application) {{ window.application.insertHtml('{JavascriptStringEncoder.JavaScriptStringEncode(html)}'); }}");
        }

        /// <summary>
        /// Two upper-case hex digits per channel. Example: R=255, G=128, B=0 gives #FF8000.
        /// </summary>
        internal string ToHtmlHexColorString(System.Windows.Media.Color color)
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        #endregion

        /// <summary>
        /// Synchronous counterpart of GetContentAsync; both read editorHtmlContent with a
        /// three-second limit.
        /// </summary>
        public string GetContent()
        {
            return WinFormsWebBrowser.EvaluateScript<string>(getContentStringJavascript, TimeSpan.FromSeconds(3));
        }

        public Task<string> GetContentAsync()
        {
            return WinFormsWebBrowser.EvaluateScriptAsync<string>(getContentStringJavascript, TimeSpan.FromSeconds(3));
        }
        public static readonly DependencyProperty HtmlEditorDialogServiceProperty =
            DependencyProperty.Register(nameof(HtmlEditorDialogService), typeof(IHtmlEditorDialogService), typeof(HtmlEditor));

        public IHtmlEditorDialogService HtmlEditorDialogService
        {
            get => (IHtmlEditorDialogService)GetValue(HtmlEditorDialogServiceProperty);
            set => SetValue(HtmlEditorDialogServiceProperty, value);
        }

        /// <summary>
        /// The base class receives the editor's dialog service, which is null until
        /// HtmlEditorDialogService is set.
        /// </summary>
        public override IHtmlViewerDialogService GetHtmlViewerDialogService()
        {
            return HtmlEditorDialogService;
        }

        /// <summary>
        /// Refreshes the base class's link commands first, then the three link commands owned by
        /// this editor.
        /// </summary>
        public override async Task RaiseCanExecuteLinkCommandsAsync()
        {
            await base.RaiseCanExecuteLinkCommandsAsync();
            InsertLinkCommand.RaiseCanExecuteChanged();
            RemoveLinkCommand.RaiseCanExecuteChanged();
            EditLinkCommand.RaiseCanExecuteChanged();
        }

        internal void IncreaseIndent()
        {
            ExecuteCommand("increaseIndent");
        }

        internal void DecreaseIndent()
        {
            ExecuteCommand("decreaseIndent");
        }

        #region Spell check

        /// <summary>
        /// The preference is set on the CEF UI thread, so the work is queued there. If setting it
        /// fails, the error is logged and no re-check is requested.
        /// </summary>
        private void ToggleSpellCheck(bool spellCheckEnabled)
        {
            CefSharp.Cef.UIThreadTaskFactory.StartNew(() =>
            {
                if (!RequestContext.SetPreference("browser.enable_spellchecking", spellCheckEnabled, out string error))
                {
                    this.logger.LogError(error);
                    return;
                }

                ForceSpellCheck();
            }).Forget(this.logger);
        }

        /// <summary>
        /// The language codes become the spellcheck.dictionaries list. Select is lazy, so the
        /// collection is read when the queued task runs on the CEF UI thread, not at the time of
        /// this call.
        /// </summary>
        private void SelectLanguages(IEnumerable<ISpellCheckLanguage> spellCheckLanguages)
        {
            CefSharp.Cef.UIThreadTaskFactory.StartNew(() =>
            {
                if (RequestContext.SetPreference("spellcheck.dictionaries", spellCheckLanguages.Select(l => l.Code), out string error))
                {
                    ForceSpellCheck();
                    return;
                }

                this.logger.LogError(error);
            }).Forget(this.logger);
        }

        public static readonly DependencyProperty EnabledLanguagesProperty =
            DependencyProperty.Register(
                nameof(EnabledLanguages),
                typeof(ObservableCollection<ISpellCheckLanguage>),
                typeof(HtmlEditor),
                new PropertyMetadata(EnabledLanguagesChanged));

        public ObservableCollection<ISpellCheckLanguage> EnabledLanguages
        {
            get => (ObservableCollection<ISpellCheckLanguage>)GetValue(EnabledLanguagesProperty);
            set => SetValue(EnabledLanguagesProperty, value);
        }

        /// <summary>
        /// Moves the change subscription from the old collection to the new one and sends the new
        /// languages at once. Setting the property to null clears the dictionary list by sending an
        /// empty sequence.
        /// </summary>
        private static void EnabledLanguagesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (HtmlEditor)d;

            if (e.OldValue is ObservableCollection<ISpellCheckLanguage> oldLanguages)
            {
                oldLanguages.CollectionChanged -= editor.EnabledLanguagesOnCollectionChanged;
            }

            if (e.NewValue is ObservableCollection<ISpellCheckLanguage> newLanguages)
            {
                newLanguages.CollectionChanged += editor.EnabledLanguagesOnCollectionChanged;
                editor.SelectLanguages(newLanguages);
                return;
            }

            editor.SelectLanguages(Enumerable.Empty<ISpellCheckLanguage>());
        }

        /// <summary>
        /// Any add, remove or replace sends the whole collection again instead of only the change.
        /// </summary>
        private void EnabledLanguagesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectLanguages((ObservableCollection<ISpellCheckLanguage>)sender);
        }

        /// <summary>
        /// Defaults to true. WPF does not run the change callback for the default value, only for
        /// values that are actually set.
        /// </summary>
        public static readonly DependencyProperty SpellCheckEnabledProperty =
            DependencyProperty.Register(
                nameof(SpellCheckEnabled),
                typeof(bool),
                typeof(HtmlEditor),
                new PropertyMetadata(true, SpellCheckEnabledChanged));

        public bool SpellCheckEnabled
        {
            get => (bool)GetValue(SpellCheckEnabledProperty);
            set => SetValue(SpellCheckEnabledProperty, value);
        }

        /// <summary>
        /// ToggleSpellCheck queues the preference change and forces a re-check itself once that
        /// succeeds. The direct ForceSpellCheck here also runs immediately, possibly before the
        /// preference has been applied.
        /// </summary>
        private static void SpellCheckEnabledChanged(DependencyObject editor, DependencyPropertyChangedEventArgs e)
        {
            var htmlEditor = (HtmlEditor)editor;
            bool spellCheckEnabled = (bool)e.NewValue;
            htmlEditor.ToggleSpellCheck(spellCheckEnabled);
            if (spellCheckEnabled)
            {
                htmlEditor.ForceSpellCheck();
            }
        }

        /// <summary>
        /// Exceptions raised while starting the script are logged rather than thrown; this method
        /// is called both from the property callback and from tasks on the CEF UI thread.
        /// </summary>
        private void ForceSpellCheck()
        {
            try
            {
                ExecuteScriptAsync("(function(){{window.application.forceSpellCheck();}})()");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }
        }

        #endregion
    }
}
