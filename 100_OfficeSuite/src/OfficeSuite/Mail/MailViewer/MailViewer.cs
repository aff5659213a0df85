/*
 * Shows a mail message in an embedded Chromium browser inside WPF and exposes it through
 * IMailViewerInteractions. Load points the request context's scheme handlers at the given message
 * and then loads or reloads the page, while a PageLoadingBehavior keeps the control at zero size
 * during each load. TranslateAsync starts translation with a page script. The page can reach the
 * MailViewerHost through the JavaScript object bound in OnLoaded, and the host's result events are
 * re-raised with this control as sender.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommonServiceLocator;
using OfficeSuite.Cef;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Commands;
using OfficeSuite.Mail.Cef.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.MailViewer.Commands;
using OfficeSuite.Organizer.Core.Translation;

namespace OfficeSuite.Mail.MailViewer
{
    public class MailViewer : HtmlView, IMailViewerInteractions
    {
        /// <summary>
        /// Set to this control on each Loaded event, so bindings on this property receive the
        /// control itself.
        /// </summary>
        public IMailViewerInteractions Interactions
        {
            get => (IMailViewerInteractions)GetValue(InteractionsProperty);
            set => SetValue(InteractionsProperty, value);
        }

        public static readonly DependencyProperty InteractionsProperty =
            DependencyProperty.Register(
                "Interactions",
                typeof(IMailViewerInteractions),
                typeof(MailViewer), new PropertyMetadata(null));

        public override IHtmlViewerDialogService GetHtmlViewerDialogService()
        {
            return HtmlViewerDialogService;
        }

        public IHtmlViewerDialogService HtmlViewerDialogService
        {
            get => (IHtmlViewerDialogService)GetValue(HtmlViewerDialogServiceProperty);
            set => SetValue(HtmlViewerDialogServiceProperty, value);
        }

        public static readonly DependencyProperty HtmlViewerDialogServiceProperty =
            DependencyProperty.Register(
                "HtmlViewerDialogService",
                typeof(IHtmlViewerDialogService),
                typeof(MailViewer), new PropertyMetadata(null));

        /// <summary>
        /// Default constructor also used by XAML
        /// </summary>
        public MailViewer()
         : this(
            ServiceLocator.Current.GetInstance<IMailViewerRequestContextManager>(),
            ServiceLocator.Current.GetInstance<IMailApplication>(),
            ServiceLocator.Current.GetInstance<IMemoryStreamFactory>(),
            ServiceLocator.Current.GetInstance<MailViewerHost>())
        {
        }

        /// <summary>
        /// Subscribes to the host's translation events so they can be re-raised, and leaves setting
        /// Interactions to the Loaded event.
        /// </summary>
        public MailViewer(
            IMailViewerRequestContextManager requestContextManager,
            IMailApplication mailApplication,
            IMemoryStreamFactory recyclableMemoryStreamFactory,
            MailViewerHost mailViewerHost)
        {
            this.mailViewerHost = mailViewerHost;
            this.mailViewerHost.TranslationSuccessful += MailViewerHost_TranslationSuccessful;
            this.mailViewerHost.TranslationFailed += MailViewerHost_TranslationFailed;
            this.mailViewerHost.TranslatedContentAvailable += MailViewerHost_TranslatedContentAvailable;
            RequestContextManager = requestContextManager;
            Loaded += MailViewer_OnLoaded;
            SaveImageCommand = new MailViewerSaveImageCommand(Logger, this, mailApplication, recyclableMemoryStreamFactory);
        }

        public event EventHandler TranslationSuccessful;
        public event EventHandler<LanguageTranslationFailedReason> TranslationFailed;
        public event EventHandler<TranslatedContentEventArgs> TranslatedContentAvailable;

        private void MailViewerHost_TranslationSuccessful(object sender, EventArgs e)
        {
            TranslationSuccessful?.Invoke(this, e);
        }

        private void MailViewerHost_TranslationFailed(object sender, LanguageTranslationFailedReason e)
        {
            TranslationFailed?.Invoke(this, e);
        }

        private void MailViewerHost_TranslatedContentAvailable(object sender, TranslatedContentEventArgs e)
        {
            TranslatedContentAvailable?.Invoke(this, e);
        }

        private void MailViewer_OnLoaded(object sender, RoutedEventArgs e)
        {
            Interactions = this;
        }

        protected override CefWebBrowser CreateBrowserControl(CefSharp.IRequestContext requestContext)
        {
            var webBrowser = new MailViewerWinForms(requestContext);

            // The lambda reads the window's focus state at each focus request, not when the
            // browser is built.
            webBrowser.FocusHandler = new FocusHandler(() => FocusHandlerDisableSetFocusCallback());

            return webBrowser;
        }

        private bool FocusHandlerDisableSetFocusCallback()
        {
            // Dispatcher.Invoke reads WPF state on the UI thread, whatever thread CefSharp calls
            // from. It returns true when keyboard focus is already inside the containing window,
            // which makes FocusHandler cancel the browser's focus request. It returns false when
            // the control has no window.
            return Dispatcher.Invoke(() => Window.GetWindow(this)?.IsKeyboardFocusWithin) ?? false;
        }

        protected override void LoadingUrlStarted()
        {
            base.LoadingUrlStarted();

            // Posted to the dispatcher because sizes must change on the UI thread. The old
            // behavior is disposed first so its pending 300 ms timer cannot restore the size
            // during the new load.
            Dispatcher.InvokeAsync(() =>
            {
                pageLoadingBehavior?.Dispose();
                pageLoadingBehavior = new PageLoadingBehavior(this);

                pageLoadingBehavior.LoadStartedAsync().Forget(Logger);
            });
        }

        protected override void LoadingUrlCompleted()
        {
            base.LoadingUrlCompleted();

            Dispatcher.InvokeAsync(() =>
            {
                // Null before the first load. LoadCompleted restores the size if the timer has not
                // done so yet, and Dispose stops the timer from acting later.
                if (pageLoadingBehavior != null)
                {
                    pageLoadingBehavior.LoadCompleted();
                    pageLoadingBehavior.Dispose();
                }
            });
        }

        protected override void Load(object context)
        {
            // Does nothing unless both the context and the browser have the expected types.
            if (context is MailViewerContext mailViewerContext
                && WinFormsWebBrowser is MailViewerWinForms mailViewerWinForms)
            {
                // Reset before navigating, so the next page's requests are served from this
                // message rather than the previous one.
                RequestContextManager.ResetSchemeHandlerFactories(CreateBrowserContext(), RequestContext, mailViewerContext);

                mailViewerWinForms.CanAccessRemoteContent = mailViewerContext.AllowRemoteContent;

                // An empty Address means nothing has loaded yet, so the first load goes to the
                // configured host name once the browser is ready. Later messages keep that address
                // and only reload.
                if (string.IsNullOrEmpty(WinFormsWebBrowser.Address))
                {
                    mailViewerWinForms.LoadWhenInitialized(
                        new MailViewerDomainNameProvider(Settings).GetDomainName(mailViewerContext));
                }
                else
                {
                    mailViewerWinForms.Reload(!mailViewerContext.AllowRemoteContent);
                }
            }
        }

        private PageLoadingBehavior pageLoadingBehavior;

        private MailViewerHost mailViewerHost;

        /// <summary>
        /// Restores the element's size when the load completes or 300 ms pass, whichever comes
        /// first, and never after Dispose. Example: a load done in 120 ms restores the size at 120
        /// ms, and the timer then finds elementVisible true and does nothing.
        /// </summary>
        private class PageLoadingBehavior : IDisposable
        {
            private bool disposed;
            private bool elementVisible = true;
            private readonly FrameworkElement frameworkElement;

            public PageLoadingBehavior(FrameworkElement frameworkElement)
            {
                this.frameworkElement = frameworkElement;
            }

            public async Task LoadStartedAsync()
            {
                elementVisible = false;
                frameworkElement.Width = 0;
                frameworkElement.Height = 0;

                // LoadStartedAsync starts on the dispatcher, so the await resumes there and the
                // flags are read on the same thread that writes them.
                await Task.Delay(300);

                if (!elementVisible && !disposed)
                {
                    MakeElementVisible();
                }
            }

            private void MakeElementVisible()
            {
                elementVisible = true;
                // NaN returns the element to automatic sizing.
                frameworkElement.Width = double.NaN;
                frameworkElement.Height = double.NaN;
            }

            public void LoadCompleted()
            {
                if (!elementVisible && !disposed)
                {
                    MakeElementVisible();
                }
            }

            public void Dispose()
            {
                disposed = true;
            }
        }

        public void HighlightRegex(string regexStr)
        {
            // Encoding keeps quotes or backslashes in the pattern from ending the single-quoted
            // script argument.
            var regexstring = JavascriptStringEncoder.JavaScriptStringEncode(regexStr);

            ExecuteScriptAsync($"window.application.hideHighlights(); window.application.highlight('{regexstring}');");
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();

            RegisterCommands();

            if (WinFormsWebBrowser is MailViewerWinForms mailViewerWinForms)
            {
                var repository = mailViewerWinForms.JavascriptObjectRepository;

                try
                {
                    // IsBound keeps a name from being registered twice when the control loads
                    // again. Registration errors are logged, not rethrown.
                    if (!repository.IsBound("eventNotifications"))
                    {
                        repository.Register("eventNotifications", EventNotifications, options: null);
                    }

                    if (!repository.IsBound("mailViewerHost"))
                    {
                        mailViewerWinForms.JavascriptObjectRepository.Register("mailViewerHost", mailViewerHost, options: null);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        public async Task TranslateAsync(string format, string subject, string fromLanguage, string toLanguage, CancellationToken cancellationToken)
        {
            // Cancels the host's latest translation before another one starts.
            mailViewerHost.CancelCurrentTranslateRequest();

            // Polls every 100 ms until the page stops loading. Cancelling the token throws out of
            // Task.Delay to the caller.
            while (WinFormsWebBrowser.IsLoading)
            {
                await Task.Delay(100, cancellationToken);
            }

            ExecuteScriptAsync(
                $"window.application.translateBody('{JavascriptStringEncoder.JavaScriptStringEncode(format)}', '{JavascriptStringEncoder.JavaScriptStringEncode(subject)}', '{JavascriptStringEncoder.JavaScriptStringEncode(fromLanguage)}', '{JavascriptStringEncoder.JavaScriptStringEncode(toLanguage)}');");
        }
    }
}
