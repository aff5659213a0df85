using System;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using CommonServiceLocator;
using OfficeSuite.Cef;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Configuration;
using QuareFen.Core.Contracts.Interfaces;

namespace OfficeSuite.Mail.SignatureEditor;

/// <summary>
/// WPF host for the HTML signature editor page (the settings' SignatureEditorUrl), on a SignatureEditorContext; as
/// the mail editor does, C# calls into the page through window.application script functions.
/// </summary>
public class SignatureEditor : HtmlEditor, ISignatureEditorInteractions
{
    public static readonly DependencyProperty InteractionsProperty = DependencyProperty.Register(
        nameof(Interactions),
        typeof(ISignatureEditorInteractions),
        typeof(SignatureEditor),
        new PropertyMetadata(null));

    private readonly IGlobalSettings settings;

    /// <summary>
    /// Parameterless constructor for XAML use; dependencies come from the service locator.
    /// </summary>
    public SignatureEditor()
        : this(ServiceLocator.Current.GetInstance<ISignatureEditorRequestContextManager>(),
            ServiceLocator.Current.GetInstance<IGlobalSettings>())
    {
    }

    public SignatureEditor(ISignatureEditorRequestContextManager requestContextManager, IGlobalSettings settings)
    {
        this.settings = settings;
        this.RequestContextManager = requestContextManager;
        this.Loaded += SignatureEditor_Loaded;
    }

    public ISignatureEditorInteractions Interactions
    {
        get => (ISignatureEditorInteractions)GetValue(InteractionsProperty);
        set => SetValue(InteractionsProperty, value);
    }

    private void SignatureEditor_Loaded(object sender, RoutedEventArgs e)
    {
        this.ContentProvider = this;
        this.Interactions = this;
    }

    protected override CefWebBrowser CreateBrowserControl(IRequestContext requestContext)
    {
        var browser = new HtmlEditorWinForms(requestContext);
        browser.FocusHandler = new FocusHandler(OnBrowserGotFocus);
        // As the mail editor: the browser must not take the focus when it is first created.
        browser.ActivateBrowserOnCreation = false;
        return browser;
    }

    private void OnBrowserGotFocus()
    {
        FocusManager.SetFocusedElement(Window.GetWindow(this), this.WindowsFormsHost);
        CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// The scheme handlers are reset for the new context; a null context loads no page.
    /// </summary>
    protected override void Load(object? context)
    {
        this.RequestContextManager.ResetSchemeHandlerFactories(new BrowserContext() { ZoomLevel = this.ZoomLevel }, this.RequestContext, context);

        if (context != null)
        {
            this.WinFormsWebBrowser.LoadWhenInitialized(this.settings.SignatureEditorUrl);
        }
    }

    public void InsertBase64Image(string base64Image) =>
        RunScript($"window.application.insertBase64Image('{JavascriptStringEncoder.JavaScriptStringEncode(base64Image)}');");

    public void EnableEdit() => RunScript("window.application.enableEdit();");

    public void DisableEdit() => RunScript("window.application.disableEdit();");

    public void TurnCodeViewOff() => RunScript("window.application.turnCodeViewOff();");

    public void ResetState() => RunScript("window.application.resetState();");

    /// <summary>
    /// The page loads the signature of that id; 0 is no signature.
    /// </summary>
    public void SetSignature(ulong signatureId) => RunScript($"window.application.changeSignature('{signatureId}');");

    /// <summary>
    /// As the mail editor's: null when the page recorded no change, or when it did not answer within three seconds.
    /// </summary>
    public DateTime? GetLastChangeDate()
    {
        DateTime? result = null;
        try
        {
            var lastChangeDate = this.WinFormsWebBrowser.EvaluateScript<string>(
                "(function() { return window.application.editorContentLastChangedDate })()",
                TimeSpan.FromSeconds(3));
            if (!string.IsNullOrEmpty(lastChangeDate))
            {
                result = DateTime.Parse(lastChangeDate);
            }
        }
        catch (Exception e)
        {
            ((ILogger)this.Logger)?.LogError(e);
        }

        return result;
    }

    private void RunScript(string script)
    {
        try
        {
            this.ExecuteScriptAsync($"(function(){{{script}}})()");
        }
        catch (Exception e)
        {
            ((ILogger)this.Logger)?.LogError(e);
        }
    }
}
