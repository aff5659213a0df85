/*
 * Turns command-line arguments into user actions: a mailto URL or a MIME file named after -mapi
 * opens a prefilled compose window, a -mapierror code shows an error dialog, and an existing .eml
 * path opens in the mail viewer. HandleArguments checks only the first argument to choose the path
 * and reads the second as its value. The mailto path runs synchronously and returns its result.
 * The MAPI paths start background tasks that are not awaited, and the file path returns nothing,
 * so those paths always make HandleArguments return false. MAPI parsing runs on a worker thread
 * and hands the opening of the compose window back to the UI dispatcher.
 */
using MimeKit;
using MimeKit.Text;
using GalreRex.Framework;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Mail.Wpf.Windows.Services;
using GalreRex.Organizer.Core;
using GalreRex.Organizer.Wpf.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using MiraLor.Localization;
using GalreRex.Organizer.Common.Interfaces;

namespace GalreRex.Mail.Wpf.Core
{
    public class CommandLineArgumentsHandler : ICommandLineArgumentsHandler
    {
        private readonly ILogger logger;

        /// <summary>
        /// Invoked once per request, so each compose window is opened through a service taken fresh
        /// from the factory.
        /// </summary>
        private readonly Func<IComposeWindowService> composeWindowServiceFactory;

        private readonly MessagePartUtils messagePartUtils;

        /// <summary>
        /// Moves the opening of the compose window from the MAPI worker thread back to the UI
        /// thread.
        /// </summary>
        private readonly IDispatcher uiDispatcher;

        private readonly ITempDataService tempDataService;

        private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;

        private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;

        private readonly IMailViewerWindowService mailViewerWindowService;

        /// <summary>
        /// Resolved only when an .eml file is opened in the viewer.
        /// </summary>
        private readonly Lazy<IMailApplication> applicationLazy;

        private readonly ILocalization localization;

        private readonly IErrorDialogService errorDialogService;

        public CommandLineArgumentsHandler(
            ILogger logger, 
            Func<IComposeWindowService> composeWindowServiceFactory, 
            IErrorDialogService errorDialogService, 
            MessagePartUtils messagePartUtils, 
            IDispatcher uiDispatcher, 
            ITempDataService tempDataService,
            IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
            Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
            IMailViewerWindowService mailViewerWindowService,
            Lazy<IMailApplication> applicationLazy, 
            ILocalization localization)
        {
            this.logger = logger;
            this.composeWindowServiceFactory = composeWindowServiceFactory;
            this.messagePartUtils = messagePartUtils;
            this.uiDispatcher = uiDispatcher;
            this.tempDataService = tempDataService;
            this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
            this.mailMessageViewModelFactory = mailMessageViewModelFactory;
            this.mailViewerWindowService = mailViewerWindowService;
            this.applicationLazy = applicationLazy;
            this.localization = localization;
            this.errorDialogService = errorDialogService;
        }

        /// <summary>
        /// Returns true only for a mailto URL that matched and was handed to a compose window;
        /// every other path returns false.
        /// </summary>
        public bool HandleArguments(IAccount account, string[] arguments)
        {
            var mailAccount = account as IMailAccount;

            // The account must be a mail account and at least one argument must be given; a single
            // empty argument, as in [""], counts as no arguments.
            if (mailAccount != null && arguments != null && arguments.Length > 0 && (arguments.Length != 1 || !string.IsNullOrEmpty(arguments[0])))
            {
                if (arguments[0] == "-mailto")
                {
                    try
                    {
                        // If nothing follows -mailto, indexing the second argument throws; like
                        // any failure while parsing or opening the window, it is caught and
                        // logged, and false is returned.
                        return ParseMailToUrl(mailAccount, arguments[1]);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogException(ex);
                    }
                }
                else if (arguments[0] == "-mapi")
                {
                    // Not awaited: the task's result is dropped and its task is passed to Forget
                    // with the logger, so this branch returns false even when a compose window
                    // opens.
                    this.MapiHandlerAsync(mailAccount, arguments.Length > 1 ? arguments[1] : null).Forget(this.logger);
                }
                else if (arguments[0] == "-mapierror")
                {
                    this.MapiErrorHandlerAsync(arguments.Length > 1 ? arguments[1] : null).Forget(this.logger);
                }
                else if (File.Exists(arguments[0]))
                {
                    this.HandleFile(mailAccount, arguments[0]);
                }
            }

            return false;
        }

        private bool ParseMailToUrl(IMailAccount mailAccount, string mailToUrl)
        {
            var regex = new Regex("^mailto:([^?]*)[?]?(.*)$");
            var match = regex.Match(mailToUrl);

            string subject = string.Empty;
            string body = string.Empty;
            string messageCC = string.Empty;
            string messageBcc = string.Empty;

            // A string that does not start with "mailto:" fails to match and yields false without
            // opening a window.
            if (match.Success && match.Groups.Count > 1)
            {

                if (match.Groups.Count == 3 && !string.IsNullOrEmpty(match.Groups[2].Value))
                {

                    var optionalSubstring = match.Groups[2].Value;

                    subject = HttpUtility.ParseQueryString(optionalSubstring).Get("subject");
                    body = HttpUtility.ParseQueryString(optionalSubstring).Get("body");
                    messageCC = HttpUtility.ParseQueryString(optionalSubstring).Get("cc");
                    messageBcc = HttpUtility.ParseQueryString(optionalSubstring).Get("bcc");
                }

                var to = Uri.UnescapeDataString(match.Groups[1].Value);
                var mailContext = new MailMessageDataContext()
                {
                    To = this.CreateMessageSummaryAddressList(to, MailMessageSummaryAddressTypes.To),
                    Cc = this.CreateMessageSummaryAddressList(messageCC, MailMessageSummaryAddressTypes.Cc),
                    Bcc = this.CreateMessageSummaryAddressList(messageBcc, MailMessageSummaryAddressTypes.Bcc),
                    Body = body,
                    Subject = subject
                };

                IComposeWindowService composeWindowService = this.composeWindowServiceFactory.Invoke();

                if (mailAccount != null)
                {
                    composeWindowService.ComposeNewMail(mailContext, mailAccount.Account);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        private IEnumerable<MailMessageSummaryAddress> CreateMessageSummaryAddressList(string address, MailMessageSummaryAddressTypes addressType)
        {
            var result = new List<MailMessageSummaryAddress>();

            if (!string.IsNullOrEmpty(address))
            {
                var splittedAddresses = address.Split(new[] { ',', ';' }, StringSplitOptions.None);

                foreach (var add in splittedAddresses)
                {
                    result.Add(new MailMessageSummaryAddress() { Address = add.Trim(), Type = addressType, Name = string.Empty });
                }
            }

            return result;
        }

        /// <summary>
        /// Only the code "size" is acted on, showing the attachment-size dialog by its resource
        /// keys; any other code, including null, does nothing.
        /// </summary>
        private async Task MapiErrorHandlerAsync(string errorCode)
        {
            if (errorCode == "size")
            {
                await this.errorDialogService.ShowDialog("OSM_ErrorMapiAttachmentsSizeTitle", "OSM_ErrorMapiAttachmentsSizeMessage");
            }
        }

        /// <summary>
        /// Reads the MIME file named by the -mapi argument, turns it into a compose context and
        /// deletes the file afterwards. An empty or missing name is only logged and gives false.
        /// </summary>
        private async Task<bool> MapiHandlerAsync(IMailAccount mailAccount, string mapiFileName)
        {
            var result = false;

            if (!string.IsNullOrEmpty(mapiFileName))
            {
                // Reading and parsing the file run off the calling thread; exceptions from them
                // are not caught here and surface through the returned task.
                result = await Task.Run(() =>
                {
                    var handled = false;

                    try
                    {
                        MimeMessage mimeMessage;
                        // The stream is closed before the finally block below deletes the file.
                        using (FileStream stream = System.IO.File.OpenRead(mapiFileName))
                        {
                            mimeMessage = MimeMessage.Load(stream);
                        }

                        if (mimeMessage != null)
                        {
                            var htmlBodyText = string.Empty;

                            // The first text/html part that is not an attachment is preferred as
                            // the body, with text/plain as the fallback; if neither exists, the
                            // body stays empty.
                            var htmlBody = mimeMessage.BodyParts.Where(p => (p.ContentType?.MediaType == "text" && p.ContentType?.MediaSubtype == "html") && p.IsAttachment == false).FirstOrDefault();

                            if (htmlBody == null)
                            {
                                htmlBody = mimeMessage.BodyParts.Where(p => (p.ContentType?.MediaType == "text" && p.ContentType?.MediaSubtype == "plain") && p.IsAttachment == false).FirstOrDefault();
                            }

                            if (htmlBody != null)
                            {
                                if (htmlBody is TextPart textPart)
                                {
                                    htmlBodyText = textPart.Text;
                                    // HTML text is used as is; plain or format=flowed text is
                                    // converted to HTML below.
                                    if (textPart.IsPlain || textPart.IsFlowed)
                                    {
                                        if (textPart.IsFlowed)
                                        {
                                            var converter = new FlowedToText();

                                            // delsp=yes makes the flowed converter drop the space
                                            // before each soft line break when it joins lines; any
                                            // other value, or none, keeps that space.
                                            if (textPart.ContentType.Parameters.TryGetValue("delsp", out var delsp))
                                            {
                                                converter.DeleteSpace = delsp.ToLowerInvariant() == "yes";
                                            }

                                            htmlBodyText = converter.Convert(textPart.Text);
                                        }

                                        htmlBodyText = new TextToHtml().Convert(htmlBodyText);
                                    }
                                }
                            }

                            // Metadata is built for every part and missing attachment file names
                            // are filled in across that list; only parts flagged as attachments go
                            // into the compose context.
                            var metadatas = this.messagePartUtils.CreateMessagePartMetadatas(mimeMessage).ToList();
                            this.messagePartUtils.PopulateMissingAttachmentFileNames(metadatas);
                            var messagePartMetadatas = metadatas.Where(m => m.MessagePart.Types.HasFlag(MailMessagePartTypes.Attachment)).ToList();

                            // Only MailboxAddress entries are kept, so group addresses in To, Cc
                            // or Bcc are dropped.
                            var mailMessageContext = new MailMessageDataContext
                            {
                                To = mimeMessage?.To?.ToList()?.OfType<MailboxAddress>()?.Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.To))?.ToList(),
                                Cc = mimeMessage?.Cc?.ToList()?.OfType<MailboxAddress>()?.Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Cc))?.ToList(),
                                Bcc = mimeMessage?.Bcc?.ToList()?.OfType<MailboxAddress>()?.Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Bcc))?.ToList(),
                                Body = htmlBodyText,
                                Subject = mimeMessage.Subject,
                                AttachmentMessagePartMetadatas = messagePartMetadatas
                            };

                            var composeWindowService = this.composeWindowServiceFactory.Invoke();

                            if (mailAccount != null)
                            {
                                // WPF windows must be created on the UI thread, so the call is
                                // queued to the dispatcher. It is not awaited, so handled becomes
                                // true before the window opens.
                                this.uiDispatcher.InvokeAsync(() => composeWindowService.ComposeNewMail(mailMessageContext, mailAccount.Account));
                            }

                            handled = true;
                        }
                    }
                    finally
                    {
                        // The file is deleted whether parsing succeeded or threw, and a failed
                        // delete is ignored so that it cannot replace the outcome of the parse.
                        try
                        {
                            System.IO.File.Delete(mapiFileName);
                        }
                        catch
                        {
                        }
                    }

                    return handled;
                });
            }
            else
            {
                this.logger.Log("MAPIHandler: invalid value for -mapi argument: " + (mapiFileName ?? "null"));
            }

            return result;
        }

        /// <summary>
        /// Names are trimmed of surrounding single quotes, so "'Sales'" becomes "Sales"; a null
        /// name stays null.
        /// </summary>
        private static MailMessageSummaryAddress CreateMailMessageSummaryAddress(MailboxAddress mailBox, MailMessageSummaryAddressTypes type)
        {
            var result = new MailMessageSummaryAddress();

            result.Type = type;
            result.Address = mailBox.Address;
            result.Name = ((InternetAddress)mailBox).Name?.Trim('\'');

            return result;
        }

        /// <summary>
        /// Only existing files with an .eml extension are opened, compared without regard to case,
        /// so ".EML" also matches; other extensions are ignored without a log entry. Any exception,
        /// including one from opening the viewer, is logged and swallowed.
        /// </summary>
        private void HandleFile(IMailAccount mailAccount, string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // Existence is checked again because the file may have gone since HandleArguments
                // looked for it.
                if (fileInfo.Exists)
                {
                    if (String.Compare(fileInfo.Extension, ".eml", true) == 0)
                    {
                        this.HandleEmlFile(mailAccount, fileInfo);
                    }
                }
                else
                {
                    this.logger.Log($"{nameof(HandleFile)}: File '{filePath}' does not exist.");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        /// <summary>
        /// Copies the .eml into temp storage as a summary, wraps it in a summary view model with
        /// default search options, builds the message view model from that, and opens the viewer
        /// with the source file in its context.
        /// </summary>
        private void HandleEmlFile(IMailAccount mailAccount, FileInfo fileInfo)
        {
            var mailMessageSummary = this.tempDataService.SaveEmlFileAsSummary(fileInfo.FullName);
            var mailMessageSummaryViewModel = this.mailMessageSummaryViewModelFactory.Create(null, new[] { mailMessageSummary }, new SearchOptions(), null).First();
            var mailMessageViewModel = this.mailMessageViewModelFactory(mailMessageSummaryViewModel);

            // Open the email
            this.mailViewerWindowService.ShowMailViewerWindow(
                new MailViewContext
                {
                    SourceAccount = mailAccount?.Account,
                    MailMessage = mailMessageViewModel,
                    SearchOptions = mailMessageSummaryViewModel.SearchOptions
                },
                new MailViewerWindowContext
                {
                    Application = this.applicationLazy.Value,
                    Localization = this.localization,
                    SourceFileInfo = fileInfo
                });
        }
    }
}
