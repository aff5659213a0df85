/*
 * Extends the simple callout with a help link. Its learn-more command is enabled only for a
 * non-empty string argument. When run, it raises LearnMoreClicked, appends exchange-code query
 * parameters from a login data provider if one was given, and opens the resulting URL through the
 * shell.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;
using Prism.Commands;

namespace QuareFen.Wpf.Controls.Callouts
{
    public class WhatsNewCalloutViewModel : SimpleCalloutViewModel
    {
        public event EventHandler<EventArgs>? LearnMoreClicked;

        /// <summary>
        /// Chains to the full constructor with no login data provider, so URLs open without extra
        /// query parameters.
        /// </summary>
        public WhatsNewCalloutViewModel(ILogger logger, string id) : this(logger, id, null)
        {
        }

        public WhatsNewCalloutViewModel(ILogger logger, string id, ILoginDataProvider? loginDataProvider) : base(id)
        {
            this.logger = logger;
            this.loginDataProvider = loginDataProvider;
            LearnMoreCommand = new DelegateCommand<string>(OnLearnMoreCommandExecuted, OnLearnMoreCommandCanExecute);
        }

        public DelegateCommand<string> LearnMoreCommand { get; set; }

        public string HelpUrl
        {
            get => helpUrl;
            set => SetProperty(ref helpUrl, value);
        }

        /// <summary>
        /// The parameter shadows the helpUrl field, so the URL comes from the command argument and
        /// not from the HelpUrl property. Because this is async void, the rethrown exception
        /// reaches the synchronization context, not the command's caller.
        /// </summary>
        protected async void OnLearnMoreCommandExecuted(string helpUrl)
        {
            try
            {
                LearnMoreClicked?.Invoke(this, EventArgs.Empty);

                var url = helpUrl;
                
                if (loginDataProvider != null)
                {
                    try
                    {
                        // If fetching or appending fails, the error is logged and the plain
                        // argument URL is still opened.
                        var exchangeCodeParameters = await loginDataProvider.GetExchangeCodeParameters();
                        url = QuareFen.Utils.UrlHelper.AppendQueryString(helpUrl, exchangeCodeParameters);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex);
                    }
                }

                // UseShellExecute lets the operating system open the URL with its default handler.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {FileName = url, UseShellExecute = true});
            }
            catch (Exception e)
            {
                logger.LogError(e);
                throw;
            }
        }

        private bool OnLearnMoreCommandCanExecute(string arg)
        {
            // A null or empty argument disables the command.
            return !string.IsNullOrEmpty(arg);
        }

        private string? helpUrl;

        private readonly ILogger logger;
        private readonly ILoginDataProvider? loginDataProvider;
    }
}
