/*
 * Handles a URL change: OpenUrlCommand starts HandleAsync, which transforms and parses the
 * address. It asks for confirmation before opening files, UNC paths and schemes other than http,
 * https and mailto, rewrites links on the configured internal hosts, and normalizes meeting join
 * links. The result is handed to the operating system shell. Any failure shows an error dialog
 * through the dispatcher, and the view answers both interaction requests.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Cef;

namespace GalreRex.Organizer.Wpf.ViewModels
{
    public class UrlChangeHandlerViewModel : BindableBase
    {
        private readonly ILogger logger;
        private readonly IDispatcher dispatcher;
        private readonly IGlobalSettings settings;
        private readonly IOnlineMeetingService onlineMeetingService;
        public DelegateCommand<UrlChangingEventArgs> OpenUrlCommand { get; set; }

        public InteractionRequest<Notification, MessageBoxResult> ConfirmationDialogInteraction { get; } =
            new InteractionRequest<Notification, MessageBoxResult>();

        public InteractionRequest<Notification, MessageBoxResult> ErrorDialogInteraction { get; } =
            new InteractionRequest<Notification, MessageBoxResult>();

        public UrlChangeHandlerViewModel(
            ILogger logger,
            IDispatcher dispatcher,
            IGlobalSettings settings,
            IOnlineMeetingService onlineMeetingService)
        {
            this.logger = logger;
            this.dispatcher = dispatcher;
            this.settings = settings;
            this.onlineMeetingService = onlineMeetingService;

            this.OpenUrlCommand = new DelegateCommand<UrlChangingEventArgs>(this.OnOpenUrlCommandExecuted);
        }

        /// <summary>
        /// The task is not awaited; Forget passes any fault to the logger.
        /// </summary>
        private void OnOpenUrlCommandExecuted(UrlChangingEventArgs eventArgs) =>
            this.HandleAsync(eventArgs.Url).Forget(this.logger);

        private async Task HandleAsync(string url)
        {
            string displayPath = null;

            try
            {
                url = ShellUrlTransformer.Transform(url);
                // An address that does not parse is dropped with no dialog.
                if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var uri))
                    return;

                var urlToExecute = uri.ToString();
                // UNC paths are shown as local paths, such as \\server\share\a.txt, and other
                // addresses as written.
                displayPath = uri.IsAbsoluteUri && uri.IsUnc ? uri.LocalPath : uri.OriginalString;
                var canOpenUri = true;
                if (url.StartsWith("file://") || (uri.IsAbsoluteUri && RequiresConfirmation(uri)))
                {
                    var notification = new Notification(
                        OfficeStrings.OSM_OpenDangerousLinkDialogCaption,
                        string.Format(OfficeStrings.OSM_OpenDangerousLinkDialogMessage, displayPath));

                    // Any answer other than Yes cancels opening.
                    if (await ConfirmationDialogInteraction.RaiseAsync(notification) != MessageBoxResult.Yes)
                    {
                        canOpenUri = false;
                    }
                }
                else if (uri.IsAbsoluteUri &&
                         (uri.Host == settings.MailEditorDomain ||
                         uri.Host == settings.MailViewerHostName ||
                         uri.Host == settings.SignatureDomain ||
                         uri.Host == settings.SignatureEditorDomain ||
                         uri.Host == settings.EventEditorDomain))
                {
                    // Strips the internal host segment and rebuilds the URI. The result replaces
                    // uri and urlToExecute.
                    canOpenUri = Uri.TryCreate(uri.OriginalString.Replace(uri.Host + "/", ""), UriKind.RelativeOrAbsolute, out uri);
                    if (canOpenUri)
                        urlToExecute = uri.ToString();
                }
                else if (uri.IsAbsoluteUri && uri.Host == "teams.microsoft.com" &&
                         onlineMeetingService.IsAuthenticated &&
                         uri.LocalPath.StartsWith("/l/meetup-join/"))
                {
                    // Applies only when the meeting service is authenticated and the path is a
                    // join link; a null result opens nothing.
                    urlToExecute = onlineMeetingService.NormalizeJoinUrl(uri.ToString());
                }

                if (canOpenUri && urlToExecute != null)
                {
                    // Shell execution lets the system choose the handler for the scheme; Task.Run
                    // keeps the start off the calling thread.
                    await Task.Run(() => Process.Start(new ProcessStartInfo(urlToExecute) { UseShellExecute = true }));
                }
            }
            catch (Exception)
            {
                // Every exception, including one from the shell start, ends here; the dialog shows
                // displayPath once it was computed, otherwise url.
                this.dispatcher.InvokeAsync(() => this.ShowOpenLinkErrorDialog(displayPath ?? url))
                    .Forget(this.logger);
            }
        }

        /// <summary>
        /// Example: ftp and custom schemes need confirmation, while http, https and mailto links do
        /// not unless they are file or UNC addresses.
        /// </summary>
        private static bool RequiresConfirmation(Uri uri)
        {
            if (uri.IsFile || uri.IsUnc)
                return true;

            return uri.Scheme != Uri.UriSchemeHttp &&
                   uri.Scheme != Uri.UriSchemeHttps &&
                   uri.Scheme != Uri.UriSchemeMailto;
        }

        private void ShowOpenLinkErrorDialog(string url)
        {
            var notification = new Notification(
                OfficeStrings.OSM_ErrorDialogCaption,
                string.Format(OfficeStrings.OSM_OpenLinkMissingMessage, url));

            this.ErrorDialogInteraction.RaiseAsync(notification).Forget(this.logger);
        }
    }
}
