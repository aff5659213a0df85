/*
 * Hosts a CefSharp browser as the mail composition editor and drives the page's
 * `window.application` object from .NET. When the control is Loaded it sets itself as its own
 * content provider and interactions, and `Load` resets the scheme handler factories before
 * navigating to the configured editor URL. Each public operation wraps one JavaScript call in an
 * immediately invoked function and logs any exception instead of throwing. `GetLastChangeDate` is
 * the only call that waits for a script result.
 */
using CefSharp;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Cef;
using OfficeSuite.Mail.Cef.Commands;
using OfficeSuite.Mail.MailEditor.Commands;
using System;
using System.Windows;
using System.Windows.Input;
using CommonServiceLocator;
using OfficeSuite.Mail.Core;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using CefSharp.WinForms;
using CefSharp.Enums;
using OfficeSuite.Framework.Interfaces;

namespace OfficeSuite.Mail.MailEditor;

public class MailEditor : HtmlEditor, IMailEditorInteractions
{
    /// <summary>
    /// Backs `Interactions`; it stays null until `MailEditor_Loaded` assigns this instance.
    /// </summary>
    public static readonly DependencyProperty InteractionsProperty = DependencyProperty.Register(
        "Interactions", 
        typeof(IMailEditorInteractions), 
        typeof(HtmlEditor), 
        new PropertyMetadata(null));
    
    private readonly IGlobalSettings settings;

    /// <summary>
    /// Resolves every dependency from the service locator, so the control can be created without
    /// arguments, as XAML does.
    /// </summary>
    public MailEditor()
        : this(ServiceLocator.Current.GetInstance<IMailEditorRequestContextManager>(),
            ServiceLocator.Current.GetInstance<IGlobalSettings>(),
            ServiceLocator.Current.GetInstance<IMailApplication>(),
            ServiceLocator.Current.GetInstance<IMemoryStreamFactory>()) { }
    
    public MailEditor(
        IMailEditorRequestContextManager requestContextManager, 
        IGlobalSettings settings,
        IMailApplication mailApplication,
        IMemoryStreamFactory recyclableMemoryStreamFactory)
    {
        this.settings = settings;
        this.Loaded += MailEditor_Loaded;
        this.RequestContextManager = requestContextManager;
        // The save-image command receives this editor and the stream factory, so it can act on the
        // editor's content.
        this.SaveImageCommand = new MailEditorSaveImageCommand(this.Logger, this, mailApplication, recyclableMemoryStreamFactory);
    }

    public void Apply_MAIL_4797_FixIncorrectSelectionFix()
    {
        try {
            // `ExecuteScriptAsync` does not wait for the script, so only errors raised while
            // dispatching it reach this catch.
            this.ExecuteScriptAsync("(function(){window.application.apply_MAIL_4797_IncorrectSelectionFix();})()");
        } catch (Exception e) {
            ((ILogger)this.Logger)?.LogError(e);
        }
    }

    public void Remove_MAIL_4797_IncorrectSelectionFix()
    {
        try {
            this.ExecuteScriptAsync("(function(){window.application.remove_MAIL_4797_IncorrectSelectionFix();})()");
        } catch (Exception e) {
            ((ILogger)this.Logger)?.LogError(e);
        }
    }

    private void MailEditor_Loaded(object sender, RoutedEventArgs e)
    {
        // Assigned on Loaded rather than in the constructor, so code that runs before the control
        // is loaded sees a null `Interactions`.
        this.ContentProvider = this;
        this.Interactions = this;
    }

    public IMailEditorInteractions Interactions
    {
        get => (IMailEditorInteractions)GetValue(InteractionsProperty);
        set => SetValue(InteractionsProperty, value);
    }

    protected override CefWebBrowser CreateBrowserControl(IRequestContext requestContext)
    {
        var browser = new HtmlEditorWinForms(requestContext);

        // Focus entering the embedded WinForms browser is reported back through
        // `OnBrowserGotFocus`.
        var focusHandler = new FocusHandler(OnBrowserGotFocus);

        browser.FocusHandler = focusHandler;

        //NOTE: this is to work around a bug where it sets focus automatically when the control is first created
        browser.ActivateBrowserOnCreation = false;

        return browser;
    }

    private void OnBrowserGotFocus()
    {
        // Makes the `WindowsFormsHost` the focused element of the window, and requeries commands
        // so CanExecute states reflect the editor now having focus.
        FocusManager.SetFocusedElement(Window.GetWindow(this), this.WindowsFormsHost);

        CommandManager.InvalidateRequerySuggested();
    }

    protected override void Load(object? context)
    {
        //NOTE: NEED TO RESET ZOOM LEVEL BEFORE CALLING
        this.RequestContextManager.ResetSchemeHandlerFactories(new BrowserContext() { ZoomLevel = this.ZoomLevel }, this.RequestContext, context);

        // A null context only resets the factories and loads no page.
        if (context != null)
        {
            this.WinFormsWebBrowser.LoadWhenInitialized(this.settings.MailEditorUrl + "/" + this.settings.MailEditorAppPath);
        }
    }

    public DateTime? GetLastChangeDate()
    {
        DateTime? result = null;

        try {
            // Blocks for up to three seconds while the page returns its last-change date as a
            // string.
            var lastChangeDate = this.WinFormsWebBrowser
            .EvaluateScript<string>(
                "(function() { return window.application.editorContentLastChangedDate })()", 
                TimeSpan.FromSeconds(3));

            // A null or empty value leaves the result null, and a script or parse error is logged
            // and also yields null.
            if(!string.IsNullOrEmpty(lastChangeDate)) {
                result = DateTime.Parse(lastChangeDate);
            }
            
        } catch (Exception e) {
            ((ILogger)this.Logger)?.LogError(e);
        }

        return result;
    }

    public void NotifyAccountChange(string accountGuid)
    {
        try {
            // A null account id is sent as an empty string, and the value is encoded so quotes
            // cannot end the JavaScript string literal.
            this.ExecuteScriptAsync($"(function(){{window.application.changeCurrentAccount('{JavascriptStringEncoder.JavaScriptStringEncode(accountGuid ?? string.Empty)}');}})()");
        } catch (Exception e) {
            ((ILogger)this.Logger)?.LogError(e);
        }        
    }

    public void InsertCidImage(string cid)
    {
        try {
            this.ExecuteScriptAsync(
                $"(function(){{ " +
                $"window.application.insertCidImage('{JavascriptStringEncoder.JavaScriptStringEncode(cid)}'); " +
                $"}})()");

        } catch (Exception e) {
            ((ILogger)this.Logger)?.LogError(e);
        }
    }

    public void ChangeSignature(ulong signatureId)
    {
        try {
            // The id is quoted so the page receives it as a string; a ulong above 2^53 would lose
            // precision as a JavaScript number.
            this.ExecuteScriptAsync($"(function(){{window.application.changeSignature('{signatureId}');}})()");
        } catch (Exception e) {
            ((ILogger)this.Logger)?.LogError(e);
        }        
    }

    public void InsertTable(int rows, int columns)
    {
        try {
            // Integers need no encoding, so they are written into the call as literals.
            this.ExecuteScriptAsync($"(function(){{window.application.insertTable({rows}, {columns});}})()");
        } catch (Exception e) {
            ((ILogger)this.Logger)?.LogError(e);
        }
    }
}
