/*
 * Provides the shared view-model base for mail views that show a message's subject, address lists
 * and attachments, and that open or save those attachments. Setting Subject rebuilds the window
 * Title. The Attachments collection raises HasAttachments whenever it changes, except while
 * FillAttachments rebuilds it with notifications suppressed. Opening an attachment takes one of
 * three paths: an embedded RFC 822 message or a .eml file is turned into a message summary and
 * shown in a mail viewer window, and any other file is handed to the shell through Process.Start.
 * Saving asks for a target path, copies the content stream to disk on a worker task and reports
 * the outcome through notification dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using MSApp = GalreRex;
using MiraLor = GalreRex.Framework;
using GalreRex.Framework.Wpf.Validation;
using System.Windows.Interactivity;
using GalreRex.Framework.Wpf;
using Prism.Interactivity.InteractionRequest;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Utils;
using GalreRex.Organizer.Configuration;
using GalaSoft.MvvmLight.Command;

namespace GalreRex.Mail.Wpf.ViewModels
{
    /// <summary>
    /// T is constrained to BaseValidatedViewModel&lt;T&gt;, so a derived class passes itself as T
    /// to the validated base it inherits through this class.
    /// </summary>
    public abstract class MailBaseViewModel<T> : BaseValidatedViewModel<T>
        where T : BaseValidatedViewModel<T>
    {
        /// <summary>
        /// Account whose Account entity is stamped on viewer windows opened from downloaded
        /// attachments; the ?. accesses below let it be null, leaving Rfc822Account null.
        /// </summary>
        abstract protected IMailAccount MailAccount { get; }

        public string Subject
        {
            get { return subject; }
            // Only a real change raises the notification and rebuilds Title, so assigning the same
            // subject again keeps a Title that was set directly.
            set
            {
                if (subject != value)
                {
                    subject = value;
                    RaisePropertyChanged("Subject");
                    Title = GenerateTitle(subject);
                }
            }
        }

        public string Title
        {
            get { return title; }
            // Unlike Subject, this setter notifies on every assignment, even when the value is
            // unchanged.
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string subject;
        private string title;
		protected MiraLor.ILogger logger;
        protected readonly IGlobalSettings settings;
		protected readonly MiraLor.Localization.ILocalization localization;
        protected readonly IInputOutputService intputOutputService;

        protected readonly IExceptionHelper ExceptionHelper;

        protected readonly IImageLoader imageLoader;
        protected readonly IApplication mailApplication;
        protected readonly Func<MailMessagePart, IMailAccount, MailAttachmentViewModel> mailAttachmentViewModelFactory;
        
        protected readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
        protected readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;
                
        /// <summary>
        /// True only while FillAttachments is rebuilding the collection, and it is reset at the end
        /// even when the fill is cancelled.
        /// </summary>
        protected bool loadingAttachments = false;
        /// <summary>
        /// When true, RaiseAttachmentRelatedEvents does nothing; FillAttachments sets it so Clear
        /// and each Add do not each raise HasAttachments.
        /// </summary>
        protected bool surpressAttachmentsEvents = false;

        /// <summary>
        /// Copied into each attachment when FillAttachments creates it, so changing it later does
        /// not alter attachments already in the collection.
        /// </summary>
        public bool CanRemoveAttachments { get; set; } = false;

        public bool HasAttachments
        {
            // Computed from the collection with no backing field, so every change must be
            // announced through RaiseAttachmentRelatedEvents for bindings to update.
            get
            {
                return Attachments.Count > 0;
            }
        }

        public INotificationDialogInteraction NotificationDialogInteraction { get; private set; }
        public INotificationDialogInteraction ErrorDialogInteraction { get; private set; }
        public IOpenMailViewerWindowInteraction OpenMailViewerWindowInteraction { get; private set; }

        public RelayCommand<MailAttachmentViewModel> PreviewAttachmentCommand { get; set; }

        public RelayCommand<MailAttachmentViewModel> OpenAttachmentCommand { get; set; }

        public RelayCommand<MailAttachmentViewModel> SaveAttachmentCommand { get; set; }
        
        public ObservableCollection<MailAttachmentViewModel> Attachments { get; private set; }

        /// <summary>
        /// Each address list starts as an empty collection so bindings never see null; the setters
        /// below replace the whole collection and notify, rather than editing it.
        /// </summary>
        private ObservableCollection<MailMessageAddressViewModel> from = new ObservableCollection<MailMessageAddressViewModel>();
        private ObservableCollection<MailMessageAddressViewModel> sender = new ObservableCollection<MailMessageAddressViewModel>();
        private ObservableCollection<MailMessageAddressViewModel> to = new ObservableCollection<MailMessageAddressViewModel>();
        private ObservableCollection<MailMessageAddressViewModel> cc = new ObservableCollection<MailMessageAddressViewModel>();
        private ObservableCollection<MailMessageAddressViewModel> bcc = new ObservableCollection<MailMessageAddressViewModel>();


        public ObservableCollection<MailMessageAddressViewModel> From
        {
            get { return from; }
            set { from = value; RaisePropertyChanged("From"); }
        }

        public ObservableCollection<MailMessageAddressViewModel> Sender
        {
            get { return sender; }
            set { sender = value; RaisePropertyChanged("Sender"); }
        }

        public ObservableCollection<MailMessageAddressViewModel> To
        {
            get { return to; }
            set { to = value; RaisePropertyChanged("To"); }
        }

        public ObservableCollection<MailMessageAddressViewModel> Cc
        {
            get  { return cc;  }
            set { cc = value; RaisePropertyChanged("Cc"); }
        }

        public ObservableCollection<MailMessageAddressViewModel> Bcc
        {
            get   { return bcc; }
            set { bcc = value; RaisePropertyChanged("Bcc"); }
        }

        /// <summary>
        /// Stores the injected services, wires the attachment commands and creates the Attachments
        /// collection with its change handler; derived classes supply MailAccount and
        /// SourceAccount.
        /// </summary>
        public MailBaseViewModel(IApplication mailApplication,
                                 IValidator validator,
                                 MiraLor.ILogger logger,
                                 IGlobalSettings settings,
                                 IInputOutputService intputOutputService,
                                 MiraLor.Localization.ILocalization localization,
                                 IExceptionHelper exceptionHelper,
                                 IImageLoader imageLoader,
                                 Func<MailMessagePart, IMailAccount, MailAttachmentViewModel> mailAttachmentViewModelFactory,
                                 IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
                                 Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory)
            : base(validator)
        {
            this.logger = logger;
            this.settings = settings;
            this.intputOutputService = intputOutputService;
            this.localization = localization;
            this.ExceptionHelper = exceptionHelper;
            this.imageLoader = imageLoader;
            this.mailApplication = mailApplication;
            this.mailAttachmentViewModelFactory = mailAttachmentViewModelFactory;
            
            this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
            this.mailMessageViewModelFactory = mailMessageViewModelFactory;

            // These commands have no CanExecute predicate, so they are always enabled and each
            // call receives the attachment bound as the command parameter.
            OpenAttachmentCommand = new RelayCommand<MailAttachmentViewModel>((attachment) => { OnOpenAttachment(attachment); });

            SaveAttachmentCommand = new RelayCommand<MailAttachmentViewModel>((attachment) => { OnSaveAttachment(attachment); });

                        
            var attachments = new ObservableCollection<MailAttachmentViewModel>();
            // Any add, remove or clear re-checks HasAttachments, which
            // RaiseAttachmentRelatedEvents skips while surpressAttachmentsEvents is set.
            attachments.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args) =>
            {
                RaiseAttachmentRelatedEvents();
            };
            this.Attachments = attachments;
            

            // Two separate interactions are created so that normal notifications and error reports
            // reach the view through different requests.
            this.NotificationDialogInteraction = new NotificationDialogInteraction();
            this.ErrorDialogInteraction = new NotificationDialogInteraction();

            this.OpenMailViewerWindowInteraction = new OpenMailViewerWindowInteraction();

            
        }
        
        protected void HandleServerOperationException(Exception exception, string operation)
        {
        }
        
        private string GenerateTitle(string subject)
        {
            // Example: subject "Report" gives "Report - " + the localized message word + "
            // (HTML)"; a null or empty subject puts the localized untitled text in front instead.
            return (string.IsNullOrEmpty(subject) ? localization.Localize("OSM_ComposeTitleUntitled") : subject) + " - " + localization.Localize("OSM_ComposeTitleMessage") + " (HTML)";
        }

        

        /// <summary>
        /// The first raise happens before suppression starts, so the view sees the loading state;
        /// Clear and the Adds then run silently, and one final raise reports the new count.
        /// Example: five parts of which three carry the Attachment flag give three Adds and one
        /// closing HasAttachments notification.
        /// </summary>
        protected void FillAttachments(IMailAccount mailAccount, ICollection<MailMessagePart> attachments, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            loadingAttachments = true;
            RaiseAttachmentRelatedEvents();
            surpressAttachmentsEvents = true;
            Attachments.Clear();

            // only top-level parts will be checked (nested parts are not covered)
            foreach (var part in attachments)
            {
                // HasFlag matches parts whose flags include Attachment along with any other types.
                if (part.Types.HasFlag(MailMessagePartTypes.Attachment))
                {
                    var attachment = mailAttachmentViewModelFactory(part, mailAccount);
                    attachment.CanRemove = CanRemoveAttachments;

                    // Cancellation is checked after the view model is created but before it is
                    // added, so a cancelled fill keeps the attachments added so far and still
                    // resets both flags.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    Attachments.Add(attachment);
                }
            }
            loadingAttachments = false;
            surpressAttachmentsEvents = false;
            RaiseAttachmentRelatedEvents();
        }

        /// <summary>
        /// An override replaces the suppression check as well, unless it calls this base
        /// implementation.
        /// </summary>
        protected virtual void RaiseAttachmentRelatedEvents()
        {
            if (!surpressAttachmentsEvents)
            {
                RaisePropertyChanged("HasAttachments");
            }
        }

        /// <summary>
        /// Looks up the small shell icon from the file name's extension only, so the file need not
        /// exist; any failure, or a missing icon, yields null.
        /// </summary>
        private System.Drawing.Bitmap GetIconForFile(string fileName)
        {            
            System.Drawing.Bitmap iconToReturn = null;

            try
            {
                var iconOfFile = MSApp.Infrastructure.IconReader.GetFileIcon(Path.GetExtension(fileName), MSApp.Infrastructure.IconReader.IconSize.Small, false);

                if (iconOfFile != null)
                {
                    iconToReturn = iconOfFile.ToBitmap();
                }
            }
            catch(Exception)
            {
                
            }

            return iconToReturn;
        }

        
        /// <summary>
        /// async void: exceptions while fetching content are logged here, since the command does
        /// not observe them.
        /// </summary>
        protected async void OnOpenAttachment(MailAttachmentViewModel attachmentViewModel)
        {
            // An embedded message is not opened as a file: the part is saved as a temporary
            // summary and shown in the application's own viewer window.
            if (attachmentViewModel.MessagePart.Types.HasFlag(MailMessagePartTypes.MessageRfc822))
            {
                
                IMailMessageSummaryLight mailMessagePartSummary;
                try
                {
                    // If saving the embedded message fails, the error is logged and the open is
                    // abandoned without showing any dialog.
                    mailMessagePartSummary = await this.mailApplication
                                                       .Temp
                                                       .SaveRfc822MessageAsSummary(attachmentViewModel.MailAccount,
                                                                                   attachmentViewModel.Id);
                }
                catch (Exception ex)
                {
                    logger.LogException(ex);
                    return;
                }
                // The factory receives a single summary, so First returns the view model built for
                // it; empty search options are passed because no search produced this message.
                var mailSummaryViewModel = (mailMessageSummaryViewModelFactory.Create(null,
                                                                                     new IMailMessageSummaryLight[] { mailMessagePartSummary },
                                                                                     new SearchOptions(),
                                                                                     null)
                                                                              .First());                
                
                var messageViewModel = mailMessageViewModelFactory(mailSummaryViewModel);

                // Records the account and part id the embedded message came from on the viewer's
                // message.
                messageViewModel.Rfc822Account = MailAccount?.Account;
                messageViewModel.Rfc822MessagePartId = attachmentViewModel.Id;

                this.OpenMailViewerWindowInteraction.ShowMailViewerWindow(new OpenMailViewerWindowNotification()
                                                                          {
                                                                              MailViewContext = new MailViewContext()
                                                                              {
                                                                                  SourceAccount = SourceAccount,
                                                                                  MailMessage = messageViewModel,
                                                                                  SearchOptions = mailSummaryViewModel.SearchOptions
                                                                              }
                                                                          });
                return;
            }

            // A local copy that still exists on disk is opened directly, and isLocalFile true
            // keeps the Rfc822 fields unset in OpenFile.
            if (attachmentViewModel.LocalFilePath != null && File.Exists(attachmentViewModel.LocalFilePath))
            {
                OpenFile(new FileInfo(attachmentViewModel.LocalFilePath), attachmentViewModel, true);
            }
            else
            {
                try
                {
                    FileInfo attachmentFile;
                    // Attachments without an account are looked up in the application's Temp store
                    // by the same Id.
                    if (attachmentViewModel.MailAccount != null)
                    {
                        attachmentFile = await attachmentViewModel.MailAccount.MessageParts.GetContentFile(attachmentViewModel.Id);                        
                    }
                    else
                    {
                        attachmentFile = await this.mailApplication.Temp.GetContentFile(attachmentViewModel.Id);                        
                    }

                    // A null file means the content could not be obtained; the user sees the
                    // cannot-download notification instead of an exception.
                    if (attachmentFile != null)
                    {
                        OpenFile(attachmentFile, attachmentViewModel, false);
                    }
                    else
                    {
                        var notification = new Notification { Title = localization.Localize("OSM_ErrorDialogCaption"), Content = localization.Localize("OSM_CannotDownloadAttachmentContentErrorMessage") };
                        NotificationDialogInteraction.ShowDialog(notification);
                    }
                }
                catch (IOException iex)
                {
                    logger.LogException(iex);
                }
                catch (Exception ex)
                {
                    logger.LogException(ex);                                        
                }                
            }
        }

        void OpenFile(FileInfo attachmentFile, MailAttachmentViewModel attachmentViewModel,  bool isLocalFile)
        {
            // The extension check ignores case, so "Letter.EML" goes through the viewer path just
            // like "letter.eml".
            if (String.Compare(attachmentFile.Extension, ".eml", ignoreCase: true) == 0)
            {
                // The .eml file is turned into a summary synchronously and shown through the same
                // viewer window flow as an embedded RFC 822 part.
                var mailMessagePartSummary = this.mailApplication
                                               .Temp
                                               .SaveEmlFileAsSummary(attachmentFile.FullName);

                var mailSummaryViewModel = (mailMessageSummaryViewModelFactory.Create(null,
                                                                                     new IMailMessageSummaryLight[] { mailMessagePartSummary },
                                                                                     new SearchOptions(),
                                                                                     null)
                                                                              .First());                
                
                var messageViewModel = mailMessageViewModelFactory(mailSummaryViewModel);

                // Only content fetched from an account gets the account and part id; a local file
                // has no message part to point back to.
                if (!isLocalFile)
                {
                    messageViewModel.Rfc822Account = MailAccount?.Account;
                    messageViewModel.Rfc822MessagePartId = attachmentViewModel.Id;
                }

                this.OpenMailViewerWindowInteraction.ShowMailViewerWindow(new OpenMailViewerWindowNotification()
                                                                          {
                                                                              MailViewContext = new MailViewContext()
                                                                              {
                                                                                  SourceAccount = SourceAccount,
                                                                                  MailMessage = messageViewModel,
                                                                                  SearchOptions = mailSummaryViewModel.SearchOptions
                                                                              }
                                                                          });
                return;
            }
            

            try
            {
                // Passing a file path to Process.Start opens it with the shell's associated
                // application.
                Process.Start(attachmentFile.FullName);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                //if default attachment viewer is not defined            
                ShowFailedToOpenAttachmentErrorDialog();
            }            
        }
        
        void ShowFailedToOpenAttachmentErrorDialog()
        {
            var notification = new Notification { Title = localization.Localize("OSM_OpenAttachmentFailedTitle"), Content = localization.Localize("OSM_OpenAttachmentFailedMessage") };
            this.ErrorDialogInteraction.ShowDialog(notification);
        }

        /// <summary>
        /// A null path from the save dialog means the user cancelled, and nothing else happens; the
        /// suggested name is the attachment name with illegal characters replaced.
        /// </summary>
        private async void OnSaveAttachment(MailAttachmentViewModel attachmentVm)
        {
            string saveAsFilename = this.intputOutputService.SaveFileDialog(initialPath: null,
                                                                       fileName: attachmentVm.FileNameWithReplacedIllegalChars,                                                                       
                                                                       saveFileDialogTitle: localization.Localize("OSM_SaveAttachmentAsTitle"));
            if (saveAsFilename != null)
            {
                try
                {
                    Stream attachmentStream;
                    // The content source follows the same rule as opening: the attachment's
                    // account when present, otherwise the application's Temp store.
                    if (attachmentVm.MailAccount != null)
                    {                        
                        attachmentStream = await attachmentVm.MailAccount.MessageParts.GetContentStream(attachmentVm.Id);
                    }
                    else
                    {                        
                        attachmentStream = await this.mailApplication.Temp.GetContentStream(attachmentVm.Id);
                    }
                    
                    if (attachmentStream != null)
                    {
                        // The copy runs on a worker task so the UI thread stays free; both streams
                        // are disposed by the using blocks, and FileMode.Create overwrites an
                        // existing file at the chosen path.
                        await Task.Run(() =>
                        {
                            using (attachmentStream)
                            using (var fileStream = new FileStream(saveAsFilename, FileMode.Create))
                            {
                                attachmentStream.CopyTo(fileStream);
                            }
                        });

                        // The completion notification is shown only after the awaited copy has
                        // finished.
                        var notification = new Notification { Title = localization.Localize("OSM_DownloadCompletedCaption"), Content = localization.Localize("OSM_DownloadCompletedMessage") };
                        NotificationDialogInteraction.ShowDialog(notification);
                    }
                    else
                    {
                        var notification = new Notification { Title = localization.Localize("OSM_ErrorDialogCaption"), Content = localization.Localize("OSM_CannotDownloadAttachmentContentErrorMessage") };
                        NotificationDialogInteraction.ShowDialog(notification);
                    }                    
                }
                catch(Exception ex)
                {
                    ShowFailedToSaveAttachmentErrorDialog(ex);
                }                
            }
        }

        private void ShowFailedToSaveAttachmentErrorDialog(Exception exception)
        {
            // The raw exception message becomes the dialog content, so its wording comes from the
            // exception, not from localization.
            var notification = new Notification { Title = localization.Localize("OSM_ErrorDialogCaption"), Content = exception.Message };
            this.ErrorDialogInteraction.ShowDialog(notification);
        }


        /// <summary>
        /// Passed as the SourceAccount of every viewer window opened from an attachment; only this
        /// class and derived classes can set it.
        /// </summary>
        protected MSApp.Organizer.Storage.Entities.Account SourceAccount { get; set; }
    }
}
