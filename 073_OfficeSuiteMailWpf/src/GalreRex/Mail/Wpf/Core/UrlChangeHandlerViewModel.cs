/*
 * Opens links clicked in the mail UI by bound command: OpenUrlCommand passes the event's URL to
 * HandleAsync, which parses it, asks the user to confirm anything that is a file, a UNC path or
 * not http, https or mailto, and then starts it with the shell on a pool thread. Any failure along
 * the way, including an unparseable URL or a failed start, ends in a localized error notification
 * shown through the dispatcher. The two dialog interaction properties are what a view binds to in
 * order to display those prompts.
 */
namespace GalreRex.Mail.Wpf.Core
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using GalreRex.Cef;
    using Prism.Commands;
    using Organizer.Common.Interfaces;
    using Framework;
    using Framework.Wpf.Prism;
    using Framework.Wpf.Prism.Dialogs;
    using Prism.Interactivity.InteractionRequest;
    using MiraLor.Localization;

    /// <summary>
    /// Provides actions for handling clicked links.
    /// </summary>
    public class UrlChangeHandlerViewModel
    {
        #region Fields

        private readonly ILogger logger;
        private readonly ILocalization localization;
        private readonly IDispatcher dispatcher;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the confirmation dialog interaction.
        /// </summary>
        public IConfirmationDialogInteraction ConfirmationDialogInteraction { get; private set; }

        /// <summary>
        /// Gets the error dialog interaction.
        /// </summary>
        public INotificationDialogInteraction ErrorDialogInteraction { get; private set; }

        /// <summary>
        /// Gets or sets the open URL command.
        /// </summary>
        public DelegateCommand<UrlChangingEventArgs> OpenUrlCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlChangeHandlerViewModel"/> class.
        /// </summary>
        /// <param name="logger">The logger instance handling logging.</param>
        /// <param name="localization">The localization instance.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public UrlChangeHandlerViewModel(
            ILogger logger,
            ILocalization localization,
            IDispatcher dispatcher)
        {
            this.logger = logger;
            this.localization = localization;
            this.dispatcher = dispatcher;

            this.ErrorDialogInteraction = new NotificationDialogInteraction();
            this.ConfirmationDialogInteraction = new ConfirmationDialogInteraction();

            // The command has no can-execute predicate, so it is always enabled.
            this.OpenUrlCommand = new DelegateCommand<UrlChangingEventArgs>(this.OnOpenUrlCommandExecuted);
        }

        #endregion

        #region Event Handlers

        private void OnOpenUrlCommandExecuted(UrlChangingEventArgs eventArgs)
        {
            // The task is not awaited, so the command returns at once and failures are left to the
            // catch inside HandleAsync.
            this.HandleAsync(eventArgs.Url).Forget(this.logger);
        }

        private async Task HandleAsync(string url)
        {
            // Declared outside the try so the catch can show the friendlier path when parsing got
            // that far, and fall back to the raw URL when it did not.
            string displayPath = null;

            try
            {
                // Throws for null, relative or malformed strings, which sends control straight to
                // the error dialog with the raw url.
                var uri = new Uri(url);
                // For a UNC link such as \\server\share\a.txt the user sees the Windows-style
                // LocalPath; every other link is shown as it was written.
                displayPath = uri.IsUnc ? uri.LocalPath : uri.OriginalString;

                var opensInBrowserOrMailer =
                    uri.Scheme == Uri.UriSchemeHttp ||
                    uri.Scheme == Uri.UriSchemeHttps ||
                    uri.Scheme == Uri.UriSchemeMailto;

                if (uri.IsFile || uri.IsUnc || !opensInBrowserOrMailer)
                {
                    var confirmation = new DialogConfirmation
                    {
                        Title = this.localization.Localize("OSM_OpenDangerousLinkDialogCaption"),
                        Content = string.Format(this.localization.Localize("OSM_OpenDangerousLinkDialogMessage"), displayPath)
                    };

                    // Defaults to No so that closing the dialog without answering leaves the link
                    // unopened.
                    var openConfirmed = MessageBoxResult.No;

                    this.ConfirmationDialogInteraction.ShowDialog(confirmation, c =>
                    {
                        openConfirmed = c.ConfirmResult;
                    });

                    // This check relies on ShowDialog running the callback before it returns; if
                    // it has not, the value is still No and the method exits.
                    if (openConfirmed != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                // Process.Start runs on a pool thread so that launching the external handler does
                // not block the caller.
                await Task.Run(() =>
                {
                    Process.Start(uri.ToString());
                });
            }
            catch (Exception)
            {
                // The exception may surface on a pool thread after the await, so the dialog is
                // marshalled through the dispatcher.
                this.dispatcher.InvokeAsync(() =>
                {
                    this.ShowOpenLinkErrorDialog(displayPath ?? url);
                }).Forget(this.logger);
            }
        }

        private void ShowOpenLinkErrorDialog(string url)
        {
            var notification = new Notification
            {
                Title = this.localization.Localize("OSM_ErrorDialogCaption"),
                Content = string.Format(this.localization.Localize("OSM_OpenLinkMissingMessage"), url)
            };

            this.ErrorDialogInteraction.ShowDialog(notification);
        }

        #endregion
    }
}
