/*
 * Turns app activations into actions. Share-target activations become a new MIME message opened in
 * a compose window for the default mail account. Toast activations are passed to the toast
 * activator, and other activation kinds are ignored. Handle picks the path by activation kind.
 * HandleShareTargetEventArgs reports the share as started, then ProcessShareOperation reads the
 * shared formats into a BodyBuilder, reports the data as retrieved, opens the compose window and
 * reports the share as completed. Failures are logged, and share failures are also sent to
 * telemetry and reported back through the share operation.
 */
using MimeKit;
using MimeKit.Utils;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Organizer.App.Diagnostics;
using OfficeSuite.Organizer.Wpf.DesktopNotifications;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using QuareFen.Telemetry;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.DataTransfer;
using Windows.ApplicationModel.DataTransfer.ShareTarget;
using Windows.Storage;
using AppLifecycle = Microsoft.Windows.AppLifecycle;

namespace OfficeSuite.Organizer.App.Core;

internal class ActivatedEventArgsHandler : IActivatedEventArgsHandler
{
    #region Constructors

    /// <summary>
    /// Stores the collaborators without checking them for null.
    /// </summary>
    public ActivatedEventArgsHandler(
        ILogger logger,
        IToastActivator toastActivator,
        ITelemetry telemetry,
        IComposeWindowLauncher composeWindowLauncher,
        IMailApplication mailApplication,
        IErrorDialogService errorDialogService)
    {
        this.logger = logger;
        this.toastActivator = toastActivator;
        this.telemetry = telemetry;
        this.composeWindowLauncher = composeWindowLauncher;
        this.mailApplication = mailApplication;
        this.errorDialogService = errorDialogService;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Any exception from either path ends here and is only logged, so activation never throws to
    /// the caller. If Data is not the expected type, the `as` cast gives null. On the share path,
    /// reading ShareOperation then throws, and that exception lands in this catch.
    /// </summary>
    public async Task Handle(AppLifecycle.AppActivationArguments args)
    {
        try
        {
            switch (args.Kind)
            {
                case AppLifecycle.ExtendedActivationKind.ShareTarget:
                    await HandleShareTargetEventArgs(args.Data as ShareTargetActivatedEventArgs);
                    break;
                case AppLifecycle.ExtendedActivationKind.ToastNotification:
                    HandleToastNotificationEventArgs(args.Data as ToastNotificationActivatedEventArgs);
                    break;
            }
        }
        catch (Exception ex)
        {
            logger.LogError("ActivatedEventArgsHandler.Handle: ", ex);
        }
    }

    #endregion

    #region Private methods

    private async Task HandleShareTargetEventArgs(ShareTargetActivatedEventArgs shareTargetActivatedEventArgs)
    {
        ShareOperation shareOperation = shareTargetActivatedEventArgs.ShareOperation;

        try
        {
            // ReportStarted must come before the data is read, because ProcessShareOperation later
            // calls ReportDataRetrieved and ReportCompleted or ReportError on the same operation.
            shareOperation.ReportStarted();
            await ProcessShareOperation(shareOperation);
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex);
            this.telemetry.SendException(ex);
            shareOperation.ReportError("Error processing share: " + ex.Message);
        }
    }

    private async Task ProcessShareOperation(ShareOperation shareOperation)
    {
        var bodyBuilder = new BodyBuilder();
        bool success = false;

        DataPackageView data = shareOperation.Data;

        // Files are checked as one set. If the size check fails, the method returns after the
        // dialog, so any text or HTML in the same share is dropped too.
        if (data.Contains(StandardDataFormats.StorageItems))
        {
            string[] files = (await data.GetStorageItemsAsync()).Select(x => x.Path).ToArray();
            if (AttachmentFileSizeChecker.ExceedSizeLimit(files))
            {
                shareOperation.ReportError("File size exceeds limit of (20MB)");
                await this.errorDialogService.ShowDialog(OfficeSuite.Localization.Resources.OfficeStrings.OSM_ErrorMapiAttachmentsSizeTitle, OfficeSuite.Localization.Resources.OfficeStrings.OSM_ErrorMapiAttachmentsSizeMessage);
                return;
            }

            foreach (string file in files)
            {
                // Each file path becomes its own attachment entity. The attachments are kept in
                // the order the share supplied them.
                MimeEntity attachment = MapiMimeEntityFactory.CreateMimeAttachment(file);
                bodyBuilder.Attachments.Add(attachment);
            }
            success = true;
        }

        // Text and HTML are both read when both are present. BodyBuilder then produces a body with
        // both a plain-text part and an HTML part.
        if (data.Contains(StandardDataFormats.Text))
        {
            string text = await data.GetTextAsync();
            bodyBuilder.TextBody = text;
            success = true;
        }

        // Only one HTML source is used, in this order of priority: an HTML fragment, then a web
        // link, then a URI. A link or URI is written as its plain string into HtmlBody.
        if (data.Contains(StandardDataFormats.Html))
        {
            // The HTML data format carries clipboard headers around the markup. GetStaticFragment
            // strips them and returns only the fragment.
            string html = HtmlFormatHelper.GetStaticFragment(await data.GetHtmlFormatAsync());
            bodyBuilder.HtmlBody = html;
            success = true;
        }
        else if (data.Contains(StandardDataFormats.WebLink))
        {
            Uri uri = await data.GetWebLinkAsync();
            bodyBuilder.HtmlBody = uri.ToString();
            success = true;
        }
        else if (data.Contains(StandardDataFormats.Uri))
        {
            Uri uri = await data.GetUriAsync();
            bodyBuilder.HtmlBody = uri.ToString();
            success = true;
        }

        // success is true if at least one of the files, text or HTML/link/URI branches ran. A
        // share with none of these formats ends in ReportError.
        if (success)
        {
            shareOperation.ReportDataRetrieved();

            var message = new MimeMessage();
            // A new message gets a fresh Message-Id here. It has no sender or recipients, so the
            // user fills these in within the compose window.
            message.MessageId = MimeUtils.GenerateMessageId();
            message.Body = bodyBuilder.ToMessageBody();

            // The message is always opened for the current default account, whatever account the
            // share came from.
            IMailAccount mailAccount = mailApplication.GetMailAccount(mailApplication.DefaultAccount);
            composeWindowLauncher.LaunchComposeWindow(mailAccount, message);
            shareOperation.ReportCompleted();
        }
        else
        {
            this.logger.LogInfo("Shared failed");
            shareOperation?.ReportError("Shared failed due to missing storage items");
        }
    }

    private void HandleToastNotificationEventArgs(ToastNotificationActivatedEventArgs toastNotificationActivatedEventArgs)
    {
        // A null argument is logged at info level and otherwise ignored.
        if (toastNotificationActivatedEventArgs != null)
        {
            toastActivator.Activate(toastNotificationActivatedEventArgs);
        }
        else
        {
            logger.LogInfo("Cannot handle null ToastNotificationActivatedEventArgs.");
        }
    }

    #endregion

    #region Private fields

    /// <summary>
    /// All collaborators are injected through the constructor and never replaced afterwards.
    /// </summary>
    private readonly ILogger logger;
    private readonly IToastActivator toastActivator;
    private readonly ITelemetry telemetry;
    private readonly IComposeWindowLauncher composeWindowLauncher;
    private readonly IMailApplication mailApplication;
    private readonly IErrorDialogService errorDialogService;

    #endregion
}
