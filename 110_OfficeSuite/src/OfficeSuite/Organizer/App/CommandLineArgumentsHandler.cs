/*
 * Turns the application's command-line arguments into actions for the default mail account.
 * `HandleArguments` reads the first argument. It opens a compose window from a mailto URL or from
 * a MIME file written for the `-mapi` switch, shows an error dialog for `-mapierror`, or opens an
 * existing .eml or .ics file. The MAPI, error and file paths start asynchronous work that is not
 * awaited, and their failures go to the logger through `Forget`. The .eml path first stores the
 * file in a temporary account, then saves any calendar parts to the default account, and finally
 * shows the message in a viewer window.
 */
namespace OfficeSuite.Organizer.App
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Web;
    using System.Windows;
    using MimeKit;
    using MimeKit.Text;
    using QuareFen;
    using QuareFen.Localization;
    using OfficeSuite.Calendar.Core;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Core;
    using OfficeSuite.Mail.Core.Mime;
    using OfficeSuite.Mail.Storage.Entities;
    using OfficeSuite.Mail.Wpf.Core;
    using OfficeSuite.Mail.Wpf.ViewModels;
    using OfficeSuite.Mail.Wpf.Windows.Services;
    using OfficeSuite.Organizer.App.Core;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Core.Enums;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
    using OfficeSuite.Organizer.Wpf.Windows.Services;
    using MiraLor;
    using MiraLor.Localization;
    using OfficeSuite.Organizer.Core;
    using IErrorDialogService = OfficeSuite.Organizer.Wpf.Windows.Services.IErrorDialogService;

    /// <summary>
    ///     Used to handle arguments like ".eml" file.
    /// </summary>
    public class CommandLineArgumentsHandler : ICommandLineArgumentsHandler
    {
        private readonly ILogger logger;
        /// <summary>
        /// Called once per compose request, so each mailto or MAPI request gets its own compose
        /// window service.
        /// </summary>
        private readonly Func<IComposeWindowService> composeWindowServiceFactory;
        private readonly MimeMessageUtils mimeMessageUtils;
        private readonly IDispatcher uiDispatcher;
        private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
        /// <summary>
        /// Turns the summary view model built for an opened .eml file into the full message view
        /// model the viewer window shows.
        /// </summary>
        private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;
        private readonly IMailViewerWindowService mailViewerWindowService;
        /// <summary>
        /// Resolved only on first use of Value. It supplies the temporary account, the default
        /// account, calendar account lookup and the viewer window's application.
        /// </summary>
        private readonly Lazy<IMailApplication> applicationLazy;
        private readonly ILocalization localization;
        private readonly IErrorDialogService errorDialogService;
        private readonly IGlobalSettings globalSettings;
        private readonly ITextPartToHtmlConverter textPartToHtmlConverter;
        private readonly ICalendarFileOpener calendarFileOpener;

        /// <summary>Initializes a new instance of the <see cref="CommandLineArgumentsHandler"/> class.</summary>
        /// <param name="logger">See <see cref="ILogger"/>.</param>
        /// <param name="composeWindowServiceFactory">See <see cref="IComposeWindowService"/>.</param>
        /// <param name="errorDialogService">See <see cref="IErrorDialogService"/>.</param>
        /// <param name="mimeMessageUtils">See <see cref="MimeMessageUtils"/>.</param>
        /// <param name="uiDispatcher">See <see cref="IDispatcher"/>.</param>
        /// <param name="mailMessageSummaryViewModelFactory">See <see cref="IMailMessageSummaryViewModelFactory"/>.</param>
        /// <param name="mailMessageViewModelFactory">See <see cref="MailMessageViewModel"/>.</param>
        /// <param name="mailViewerWindowService">See <see cref="IMailViewerWindowService"/>.</param>
        /// <param name="applicationLazy">See <see cref="Lazy{IMailApplication}"/>.</param>
        /// <param name="localization">See <see cref="ILocalization"/>.</param>
        /// <param name="globalSettings">See <see cref="IGlobalSettings"/>.</param>
        /// <param name="textPartToHtmlConverter">See <see cref="ITextPartToHtmlConverter"/>.</param>
        /// <param name="calendarFileOpener">s<see cref="ICalendarFileOpener"/>.</param>
        public CommandLineArgumentsHandler(
            ILogger logger,
            Func<IComposeWindowService> composeWindowServiceFactory,
            IErrorDialogService errorDialogService,
            MimeMessageUtils mimeMessageUtils,
            IDispatcher uiDispatcher,
            IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
            Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
            IMailViewerWindowService mailViewerWindowService,
            Lazy<IMailApplication> applicationLazy,
            ILocalization localization,
            IGlobalSettings globalSettings,
            ITextPartToHtmlConverter textPartToHtmlConverter,
            ICalendarFileOpener calendarFileOpener)
        {
            // Dependencies are stored as given, with no null checks.
            this.logger = logger;
            this.composeWindowServiceFactory = composeWindowServiceFactory;
            this.mimeMessageUtils = mimeMessageUtils;
            this.uiDispatcher = uiDispatcher;
            this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
            this.mailMessageViewModelFactory = mailMessageViewModelFactory;
            this.mailViewerWindowService = mailViewerWindowService;
            this.applicationLazy = applicationLazy;
            this.localization = localization;
            this.errorDialogService = errorDialogService;
            this.globalSettings = globalSettings;
            this.textPartToHtmlConverter = textPartToHtmlConverter;
            this.calendarFileOpener = calendarFileOpener;
        }

        /// <summary>
        ///     Attempt to honor the arguments present on the command line.
        /// </summary>
        /// <param name="account">Default account.</param>
        /// <param name="arguments">Appllication arguments.</param>
        /// <returns>Returns a value that indicates whether the specified argument was handled.</returns>
        public bool HandleArguments(IAccount account, string[] arguments)
        {
            // Can only handle mail accounts.
            if (!(account is IMailAccount defaultMailAccount) || arguments == null || arguments.Length <= 0)
            {
                // Accounts that are not mail accounts, a null argument array and an empty argument
                // array all fall through to false before any argument is read.
                return false;
            }

            if (arguments.Length == 1 && string.IsNullOrEmpty(arguments[0]))
            {
                // A launch whose only argument is an empty or null string is treated as having no
                // arguments.
                return false;
            }

            // Switches are matched exactly and case-sensitively, and only in the first position.
            // Everything after the second argument is ignored.
            if (arguments[0] == "-mailto")
            {
                // With `-mailto` and no second argument, reading `arguments[1]` throws. The catch
                // below logs that exception like any parse failure and returns false.
                try
                {
                    return this.ParseMailToUrl(defaultMailAccount, arguments[1]);
                }
                catch (Exception exception)
                {
                    this.logger.LogException(exception);
                }

                return false;
            }

            if (arguments[0] == "-mapi")
            {
                // The second argument is the path of a MIME file to compose from. A missing
                // argument is passed as null and only logged. The task's bool result is discarded.
                MapiHandlerAsync(defaultMailAccount, arguments.Length > 1 ? arguments[1] : null).Forget(this.logger);
            }
            else if (arguments[0] == "-mapierror")
            {
                // Passes the optional error code through; a missing code becomes null, which shows
                // nothing.
                this.MapiErrorHandlerAsync(arguments.Length > 1 ? arguments[1] : null).Forget(this.logger);
            }
            else if (File.Exists(arguments[0]))
            {
                // Any other first argument is taken as a path. Only an existing file is handed on,
                // and `HandleFile` itself only acts on .eml and .ics extensions.
                this.HandleFile(defaultMailAccount, arguments[0]).Forget(this.logger);
            }

            // Every path except a successful mailto returns false, including those that started
            // background work, so the result does not report whether a file or MAPI message was
            // opened.
            return false;
        }

        private bool ParseMailToUrl(IMailAccount mailAccount, string mailToUrl)
        {
            Regex regex = new(pattern: "^mailto:([^?]*)[?]?(.*)$");
            var match = regex.Match(mailToUrl);
            string subject = string.Empty;
            string messageBody = string.Empty;
            string cc = string.Empty;
            string bcc = string.Empty;

            if (match.Success && match.Groups.Count > 1)
            {
                // On a successful match the group count is always three. Group 2 is empty when
                // there is no '?' or nothing follows it, and then subject, body, cc and bcc keep
                // their empty defaults.
                if (match.Groups.Count == 3 && !string.IsNullOrEmpty(match.Groups[2].Value))
                {
                    var queryParameters = match.Groups[2].Value;
                    // ParseQueryString URL-decodes each value. A key absent from the query yields
                    // null, which `CreateMessageSummaryAddressList` turns into an empty list for
                    // cc and bcc.
                    subject = HttpUtility.ParseQueryString(queryParameters).Get("subject");
                    messageBody = HttpUtility.ParseQueryString(queryParameters).Get("body");
                    cc = HttpUtility.ParseQueryString(queryParameters).Get("cc");
                    bcc = HttpUtility.ParseQueryString(queryParameters).Get("bcc");
                }

                var to = Uri.UnescapeDataString(match.Groups[1].Value);

                var mailMessageContext = new MailMessageDataContext
                {
                    To = this.CreateMessageSummaryAddressList(to, MailMessageSummaryAddressTypes.To),
                    Cc = this.CreateMessageSummaryAddressList(cc, MailMessageSummaryAddressTypes.Cc),
                    Bcc = this.CreateMessageSummaryAddressList(bcc, MailMessageSummaryAddressTypes.Bcc),
                    Body = messageBody,
                    Subject = subject,
                };

                IComposeWindowService composeWindowService = this.composeWindowServiceFactory();
                if (mailAccount != null)
                {
                    // The window opens with the mail account's underlying account as sender.
                    // Returning true does not depend on this call, only on the regex match.
                    composeWindowService.ComposeNewMail(mailMessageContext, mailAccount.Account);
                }

                return true;
            }

            return false;
        }

        private IEnumerable<MailMessageSummaryAddress> CreateMessageSummaryAddressList(string address, MailMessageSummaryAddressTypes addressType)
        {
            var result = new List<MailMessageSummaryAddress>();
            if (string.IsNullOrEmpty(address) == false)
            {
                var addresses = address?.Split(',', ';');
                foreach (var elem in addresses)
                {
                    result.Add(new MailMessageSummaryAddress() { Address = elem.Trim(), Type = addressType, Name = string.Empty });
                }
            }

            return result;
        }

        private async Task MapiErrorHandlerAsync(string errorCode)
        {
            // Only the code "size" shows a dialog. Any other code, or null, completes without
            // doing anything.
            if (errorCode == "size")
            {
                await this.errorDialogService.ShowDialog("OSM_ErrorMapiAttachmentsSizeTitle", "OSM_ErrorMapiAttachmentsSizeMessage");
            }
        }

        private async Task<bool> MapiHandlerAsync(IMailAccount mailAccount, string mapiFileName)
        {
            var result = false;

            if (!string.IsNullOrEmpty(mapiFileName))
            {
                // File reading, MIME parsing and HTML conversion run on a thread-pool thread. An
                // exception thrown there surfaces in the returned task after the finally block has
                // run.
                result = await Task.Run(() =>
                {
                    var retServeOperation = false;
                    try
                    {
                        MimeMessage mimeMessage;
                        using (var fileStream = File.OpenRead(mapiFileName))
                        {
                            mimeMessage = MimeMessage.Load(fileStream);
                        }

                        if (mimeMessage != null)
                        {
                            var messageBody = string.Empty;
                            // Prefers the first inline text/html part. Only when none exists does
                            // it fall back to the first inline text/plain part, and either one
                            // goes through the HTML converter. If neither exists, or the part is
                            // not a TextPart, the body stays empty.
                            var messagePart = mimeMessage.BodyParts.Where(p =>
                                        p.ContentType?.MediaType == "text"
                                     && p.ContentType?.MediaSubtype == "html"
                                     && p.IsAttachment == false)
                                .FirstOrDefault();

                            messagePart ??= mimeMessage.BodyParts.Where(p =>
                                            p.ContentType?.MediaType == "text"
                                         && p.ContentType?.MediaSubtype == "plain"
                                         && p.IsAttachment == false)
                                    .FirstOrDefault();

                            if (messagePart != null)
                            {
                                var messageTextPart = messagePart as TextPart;
                                if (messageTextPart != null)
                                {
                                    messageBody = this.textPartToHtmlConverter.ConvertToHtml(messageTextPart);
                                }
                            }

                            // Builds metadata for all message parts and keeps only those flagged
                            // as attachments. These become the new mail's attachments.
                            var attachments = this.mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage)
                                                                .ToList()
                                                                .Where(m => m.MessagePart.Types
                                                                .HasFlag(MailMessagePartTypes.Attachment))
                                                                .ToList();

                            // Only MailboxAddress entries are kept, so group addresses in To, Cc
                            // or Bcc are dropped. A header with no addresses yields an empty list.
                            var mailMessageContext = new MailMessageDataContext
                            {
                                To = mimeMessage?.To
                                   ?.ToList().OfType<MailboxAddress>().Select(
                                       box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.To))
                                   .ToList(),
                                Cc = mimeMessage?.Cc
                                    ?.ToList().OfType<MailboxAddress>().Select(
                                        box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Cc))
                                    .ToList(),
                                Bcc = mimeMessage?.Bcc
                                   ?.ToList().OfType<MailboxAddress>().Select(
                                       box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Bcc))
                                   .ToList(),
                                Body = messageBody,
                                Subject = mimeMessage?.Subject,
                                AttachmentMessagePartMetadatas = attachments,
                            };

                            IComposeWindowService composeWindowService = this.composeWindowServiceFactory();

                            if (mailAccount != null)
                            {
                                // The compose window must be created on the UI thread, so the call
                                // is marshalled through the dispatcher. It is not awaited, which
                                // means true can be returned before the window appears.
                                this.uiDispatcher.InvokeAsync(
                                    () => composeWindowService.ComposeNewMail(mailMessageContext, mailAccount.Account));
                            }

                            retServeOperation = true;
                        }
                    }
                    finally
                    {
                        // The file is deleted whether loading succeeded or threw. Any error from
                        // the delete is swallowed, so it cannot hide the outcome of the load.
                        try
                        {
                            File.Delete(mapiFileName);
                        }
                        catch
                        {
                        }
                    }

                    return retServeOperation;
                });
            }
            else
            {
                // Reached for a null or empty file name. Nothing is opened and the task result
                // stays false.
                this.logger.Log($"MAPIHandler: invalid value for -mapi argument: {mapiFileName ?? "null"}");
            }

            return result;
        }

        private static MailMessageSummaryAddress CreateMailMessageSummaryAddress(
            MailboxAddress mailBox,
            MailMessageSummaryAddressTypes type)
        {
            var msa = new MailMessageSummaryAddress();
            msa.Type = type;
            msa.Address = mailBox.Address;
            // Single quotes around the display name are removed, so "'Jane Doe'" becomes "Jane
            // Doe". A null name stays null.
            msa.Name = mailBox.Name?.Trim('\'');
            return msa;
        }

        /// <summary>
        ///     Handles the one that was provided for us.
        /// </summary>
        /// <param name="mailAccount">Default mail account.</param>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns a task that performs the operation asynchronously.</returns>
        private async Task HandleFile(IMailAccount mailAccount, string filePath)
        {
            try
            {
                // The file is checked again here because this task runs after `HandleArguments`
                // has already returned.
                var fileInfo = new FileInfo(filePath);

                if (fileInfo.Exists)
                {
                    // The extension comparison ignores case, so ".EML" also matches. Files with
                    // other extensions are ignored without a log entry.
                    if (string.Compare(fileInfo.Extension, ".eml", true) == 0)
                    {
                        await this.HandleEmlFile(mailAccount, fileInfo);
                        return;
                    }

                    if (string.Compare(fileInfo.Extension, ".ics", true) == 0)
                    {
                        // The calendar account is looked up from the mail account, and the ics
                        // file below is opened against this account.
                        var calendarAccount = this.applicationLazy.Value.GetAccount<ICalendarAccount>(mailAccount.Account);
                        this.HandleIcsFile(calendarAccount, fileInfo);
                        return;
                    }
                }
                else
                {
                    this.logger.Log($"HandleFile: File '{filePath}' does not exist.");
                }
            }
            catch (Exception cause)
            {
                // Any failure while handling the file, including from `HandleEmlFile` and
                // `HandleIcsFile`, is logged here and goes no further.
                this.logger.LogException(cause);
            }
        }

        private void HandleIcsFile(ICalendarAccount calendarAccount, FileInfo fileInfo)
        {
            // When the "Open ICS" feature is locked, the file is not opened at all.
            if (EldaNix.Current.FeatureIsLocked("Open ICS"))
            {
                return;
            }

            // The stream is passed to the opener without being disposed here. If no calendar
            // account was found, the application's default account is used instead.
            var fileStream = File.Open(fileInfo.FullName, FileMode.Open, FileAccess.Read);
            this.calendarFileOpener.OpenCalendarFile(calendarAccount?.Account ?? this.applicationLazy.Value.DefaultAccount, fileStream);
        }

        private async Task<Stream> GetContentStreamAsync(IMailAccount mailAccount, ulong messagePartId)
        {
            // The part content is downloaded first, at interactive priority, so that the stream
            // requested next has content to read.
            await mailAccount.DownloadMessagePartContentAsync(messagePartId, ExecutionPriority.Interactive);
            return await mailAccount.MessageParts.GetContentStream(messagePartId);
        }

        private async Task HandleEmlFile(IMailAccount mailAccount, FileInfo fileInfo)
        {
            // When the "Open EML" feature is locked, the method returns before the file is opened.
            if (EldaNix.Current.FeatureIsLocked("Open EML"))
            {
                return;
            }

            var fileStream = File.Open(fileInfo.FullName, FileMode.Open, FileAccess.Read);
            // The message is stored in a temporary account rather than the default one. This gives
            // it a summary and downloadable parts without adding it to the user's mailbox.
            var tempMailAccount = this.applicationLazy.Value.GetTempAccount<IMailAccount>();
            IMailMessageSummary summary = tempMailAccount.MailMessages.SaveStreamAsSummary(fileStream);

            // Selects the parts whose MIME type matches any of the configured calendar content
            // types. A message can have zero or several such parts.
            var parts = summary.MessageParts.Where(p => p.MatchAnyMimeType(this.globalSettings.CalendarContentTypes));

            foreach (var part in parts)
            {
                var calendarStream = await this.GetContentStreamAsync(tempMailAccount, part.Id);
                if (calendarStream != null)
                {
                    // Each calendar part with a stream is saved to the default account's calendar
                    // before the viewer opens. Parts that return a null stream are skipped.
                    this.calendarFileOpener.SaveCalendarFile(this.applicationLazy.Value.DefaultAccount, calendarStream);
                }
            }

            // Wraps the single summary in an array for the factory and takes the first view model
            // it returns.
            var summaryVm = this.mailMessageSummaryViewModelFactory
                .Create(FolderOptions.ShowSenders, new IMailMessageSummaryLight[] { summary }).First();

            var messageViewModel = this.mailMessageViewModelFactory(summaryVm);
            // `SourceAccount` is the user's mail account, while the message itself lives in the
            // temporary account. `SourceFileInfo` ties the window to the opened file, and the
            // owner window is null.
            this.mailViewerWindowService.ShowMailViewerWindow(
                new MailViewContext
                {
                    SourceAccount = mailAccount?.Account,
                    MailMessage = messageViewModel,
                },
                new MailViewerWindowContext
                {
                    Application = this.applicationLazy.Value,
                    Localization = this.localization,
                    SourceFileInfo = fileInfo,
                },
                (Window)null,
                true);
        }
    }
}
