/*
 * Abstract view-model base for a mail message: it holds the subject, the recipient lists and the
 * attachments, and it opens, saves, copies and downloads those attachments. FillAttachments
 * rebuilds the Attachments collection from account message parts. Every collection change, and any
 * change to AccountRemoved, re-evaluates the attachment commands' CanExecute and the
 * attachment-related properties. Opening dispatches on the kind of attachment: embedded RFC 822
 * messages go to a mail viewer window, and calendar and vCard parts go to dedicated handlers that
 * fall back to a read-only temp copy opened by the shell. A weak subscription to the application's
 * AccountRemoving event disables the attachment commands once SourceAccount is being removed.
 */
using Microsoft.VisualBasic;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Validation;
using GalreRex.Framework.Wpf.Validation;
using OfficeSuite.Infrastructure;
using OfficeSuite.Interop;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Mail.Core.Utils;
using OfficeSuite.Mail.MailEditor.Commands;
using OfficeSuite.Mail.MailViewer;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Events;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using QuareFen;
using QuareFen.Wpf;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ILogger = OfficeSuite.Framework.ILogger;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using System.Windows.Automation;
using System.Drawing.Imaging;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Cef;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Data;
using OnlineImageSearch;
using OfficeSuite.Controls.Wpf;
using Window = System.Windows.Window;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;

namespace OfficeSuite.Mail.Wpf.ViewModels;

/// <summary>
/// T is the concrete derived view-model type handed to the validated base, and it must also
/// implement IAttachmentEvents. Derived classes supply CurrentAccount.
/// </summary>
public abstract class  MailBaseViewModel<T> : BaseValidatedViewModel<T> where T : BaseValidatedViewModel<T>, IAttachmentEvents
{
    protected ILogger logger;
    protected readonly IGlobalSettings settings;
    protected readonly IInputOutputService intputOutputService;
    protected readonly IExceptionHelper ExceptionHelper;
    protected readonly IImageLoader imageLoader;
    protected readonly IMailApplication mailApplication;
    protected readonly IClipboard clipboard;
    protected readonly IAsyncDataObjectFactory dataObjectFactory;
    
    protected readonly Func<SequenceNumber, MailCompositionPart, MailAttachmentViewModel> mailAttachmentViewModelFactory;
    protected readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
    protected readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;
    protected readonly ICalendarFileOpener calendarFileOpener;

    /// <summary>
    /// True only while FillAttachments runs. The first RaiseAttachmentRelatedEvents call in that
    /// method happens after this flag is set, so an override can observe the loading state.
    /// </summary>
    protected bool loadingAttachments;
    /// <summary>
    /// While true, RaiseAttachmentRelatedEvents does nothing. This stops each Add during a fill
    /// from re-evaluating every command once per item; a single refresh follows when the fill ends.
    /// </summary>
    protected bool surpressAttachmentsEvents;
    private string subject;
    private string title;

    protected abstract Account CurrentAccount { get; }

    /// <summary>
    /// Assigning an equal value does nothing. A different value raises the change and rebuilds
    /// Title through GenerateTitle.
    /// </summary>
    public string Subject
    {
        get => subject;
        set
        {
            if (subject != value)
            {
                subject = value;
                RaisePropertyChanged(nameof(Subject));
                Title = GenerateTitle(subject);
            }
        }
    }

    /// <summary>
    /// Unlike Subject, this setter raises the change notification on every assignment, even when
    /// the value is unchanged.
    /// </summary>
    public string Title
    {
        get => title;
        set
        {
            title = value;
            RaisePropertyChanged(nameof(Title));
        }
    }

    /// <summary>
    /// Read only inside FillAttachments, where it is copied into each new attachment's CanRemove.
    /// Changing it later does not affect attachments already in the list.
    /// </summary>
    public bool CanRemoveAttachments { get; set; }

    /// <summary>
    /// Computed on each read. Its change notification comes from RaiseAttachmentRelatedEvents,
    /// which runs on every CollectionChanged of Attachments.
    /// </summary>
    public bool HasAttachments => Attachments.Count > 0;

    public ObservableCollection<MailAttachmentViewModel> Attachments { get; }

    /// <summary>
    /// The setter replaces the whole collection and notifies. The backing fields start as empty
    /// collections, so the getter does not return null unless null is assigned.
    /// </summary>
    public ObservableCollection<RecipientViewModel> From
    {
        get => from;
        set
        {
            from = value;
            RaisePropertyChanged(nameof(From));
        }
    }

    public ObservableCollection<RecipientViewModel> Sender
    {
        get => sender;
        set
        {
            sender = value;
            RaisePropertyChanged(nameof(Sender));
        }
    }

    public ObservableCollection<RecipientViewModel> To
    {
        get => to;
        set
        {
            to = value;
            RaisePropertyChanged(nameof(To));
        }
    }

    public ObservableCollection<RecipientViewModel> Cc
    {
        get => cc;
        set
        {
            cc = value;
            RaisePropertyChanged(nameof(Cc));
        }
    }

    public ObservableCollection<RecipientViewModel> Bcc
    {
        get => bcc;
        set
        {
            bcc = value;
            RaisePropertyChanged(nameof(Bcc));
        }
    }

    public DelegateCommand<MailAttachmentViewModel> PreviewAttachmentCommand { get; set; }
    public DelegateCommand OpenAttachmentCommand { get; set; }
    public DelegateCommand SaveAttachmentsCommand { get; set; }
    public DelegateCommand CopyAttachmentsCommand { get; set; }
    public DelegateCommand DownloadAllCommand { get; set; }

    /// <summary>
    /// This single instance is passed to every MailAttachmentViewModel created by the factory in
    /// FillAttachments.
    /// </summary>
    protected SequenceNumber sequenceNumber = new SequenceNumber();

    /// <summary>
    /// Raised by TryOpenVCardAttachmentAsync with the attachment's account and the full vCard text.
    /// </summary>
    public InteractionRequest<OpenVCardStreamEventArgs> OpenVCardInteractionRequest { get; } =
        new InteractionRequest<OpenVCardStreamEventArgs>();

    private ObservableCollection<RecipientViewModel> from = new ObservableCollection<RecipientViewModel>();
    private ObservableCollection<RecipientViewModel> sender = new ObservableCollection<RecipientViewModel>();
    private ObservableCollection<RecipientViewModel> to = new ObservableCollection<RecipientViewModel>();
    private ObservableCollection<RecipientViewModel> cc = new ObservableCollection<RecipientViewModel>();
    private ObservableCollection<RecipientViewModel> bcc = new ObservableCollection<RecipientViewModel>();

    public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } =
        new InteractionRequest<Notification, MessageBoxResult>();

    public InteractionRequest<Notification, MessageBoxResult> ErrorDialogInteraction { get; } =
        new InteractionRequest<Notification, MessageBoxResult>();

    /// <summary>
    /// Raised to show an embedded or .eml message in a viewer window, together with SourceAccount
    /// and the prepared message view-model.
    /// </summary>
    public InteractionRequest<Notification, OpenMailViewerWindowNotification> OpenMailViewerWindowInteraction { get; } =
        new InteractionRequest<Notification, OpenMailViewerWindowNotification>();

    /// <summary>
    /// The folder picker for multi-attachment downloads. Only a result of MessageBoxResult.OK
    /// continues the download, and Data then holds the chosen folder.
    /// </summary>
    public InteractionRequest<string, DialogResult<string>> OpenFolderDialogInteraction { get; } =
        new InteractionRequest<string, DialogResult<string>>();

    /// <summary>
    /// The commands are created before Attachments and its CollectionChanged handler, because
    /// RaiseAttachmentRelatedEvents dereferences all four commands. Their CanExecute lambdas read
    /// Attachments only when evaluated, so the order is safe.
    /// </summary>
    public MailBaseViewModel(
        IMailApplication mailApplication,
        IValidator validator,
        ILogger logger,
        IGlobalSettings settings,
        IInputOutputService intputOutputService,
        IExceptionHelper exceptionHelper,
        IImageLoader imageLoader,
        
        Func<SequenceNumber, MailCompositionPart, MailAttachmentViewModel> mailAttachmentViewModelFactory,
        IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
        Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
        
        IClipboard clipboard,
        IAsyncDataObjectFactory dataObjectFactory,
        ICalendarFileOpener calendarFileOpener)
        : base(validator)
    {
        this.logger = logger;
        this.settings = settings;
        this.intputOutputService = intputOutputService;
        ExceptionHelper = exceptionHelper;
        this.imageLoader = imageLoader;
        this.mailApplication = mailApplication;
        
        this.mailAttachmentViewModelFactory = mailAttachmentViewModelFactory;
        this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
        this.mailMessageViewModelFactory = mailMessageViewModelFactory;
        
        this.clipboard = clipboard;
        this.dataObjectFactory = dataObjectFactory;

        this.calendarFileOpener = calendarFileOpener;

        // Enabled only when exactly one attachment is selected; for example, two selected gives a
        // Count of 2, which disables it. The open runs fire-and-forget, and failures go to the
        // logger.
        OpenAttachmentCommand = new DelegateCommand(() => TaskExtensions.Forget(TryOpenAttachmentAsync(), logger), 
            () => Attachments.Count(x => x.IsSelected) == 1 && !AccountRemoved);
        // Enabled when at least one attachment is selected. OnSaveAttachments then chooses
        // single-file save or folder download by the selection count.
        SaveAttachmentsCommand = new DelegateCommand(() => OnSaveAttachments(),
            () => Attachments.Any(x => x.IsSelected) && !AccountRemoved);
        CopyAttachmentsCommand = new DelegateCommand(() => OnCopyAttachments(), 
            () => Attachments.Any(x => x.IsSelected) && !AccountRemoved);
        // Enabled when any attachment exists, whatever the selection, and the source account is
        // not being removed.
        DownloadAllCommand = new DelegateCommand(() => OnDownloadAll(), () => HasAttachments && !AccountRemoved);
        Attachments = new ObservableCollection<MailAttachmentViewModel>();
        // Every add, remove or clear refreshes the commands and the attachment properties, unless
        // surpressAttachmentsEvents is set.
        Attachments.CollectionChanged += (sender, args) => RaiseAttachmentRelatedEvents();
        
        // WeakEventManager holds the handler weakly, so the application's event does not keep this
        // view-model alive.
        System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(mailApplication, nameof(mailApplication.AccountRemoving), AccountRemoving);
    }

    private void OnCopyAttachments()
    {
        // Places a data object built from the selected attachments, in collection order, on the
        // clipboard.
        clipboard.SetDataObject(dataObjectFactory.Create(Attachments.Where(x => x.IsSelected).ToList()), false);
    }

    protected void HandleServerOperationException(Exception exception, string operation)
    {
    }

    /// <summary>
    /// Example: subject "Hello" gives "Hello - " + OSM_ComposeTitleMessage + " (HTML)". A null or
    /// empty subject uses OSM_ComposeTitleUntitled in its place.
    /// </summary>
    private string GenerateTitle(string subject)
    {
        return (string.IsNullOrEmpty(subject) ? OfficeStrings.OSM_ComposeTitleUntitled : subject) +
               " - " + OfficeStrings.OSM_ComposeTitleMessage + " (HTML)";
    }

    /// <summary>
    /// Clears the list and then adds one view-model per part. Cancellation is checked after each
    /// view-model is built but before it is added, so a cancelled fill drops the item just built
    /// and keeps those added so far. The flags are reset, and a single refresh is raised, once the
    /// loop ends.
    /// </summary>
    protected void FillAttachments(IEnumerable<AccountMessagePart> attachmentParts, CancellationToken cancellationToken = default)
    {
        loadingAttachments = true;
        // Raised before suppression is switched on, so listeners see loadingAttachments as true
        // and the Clear below stays silent.
        RaiseAttachmentRelatedEvents();
        surpressAttachmentsEvents = true;

        Attachments.Clear();
        foreach (AccountMessagePart attachmentPart in attachmentParts)
        {
            MailCompositionPart part = new MailCompositionPart(
                attachmentPart.Account, attachmentPart.MessagePart);

            MailAttachmentViewModel attachmentViewModel = mailAttachmentViewModelFactory.Invoke(sequenceNumber, part);
            attachmentViewModel.CanRemove = CanRemoveAttachments;

            if (cancellationToken.IsCancellationRequested)
                break;

            Attachments.Add(attachmentViewModel);
        }

        loadingAttachments = false;
        surpressAttachmentsEvents = false;
        RaiseAttachmentRelatedEvents();
    }
    
    /// <summary>
    /// Virtual, so derived view-models can add notifications of their own. CanDownloadAll is raised
    /// here because it depends on HasAttachments.
    /// </summary>
    public virtual void RaiseAttachmentRelatedEvents()
    {
        if (!surpressAttachmentsEvents)
        {
            DownloadAllCommand.RaiseCanExecuteChanged();
            OpenAttachmentCommand.RaiseCanExecuteChanged();
            SaveAttachmentsCommand.RaiseCanExecuteChanged();
            CopyAttachmentsCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(HasAttachments));
            RaisePropertyChanged(nameof(CanDownloadAll));
        }
    }

    private Bitmap GetIconForFile(string fileName)
    {
        Bitmap iconBitmap = null;

        try
        {
            Icon icon = IconReader.GetFileIcon(Path.GetExtension(fileName),
                IconReader.IconSize.Small, false);

            if (icon != null)
                iconBitmap = icon.ToBitmap();
        }
        catch (Exception)
        {
            //ignored
        }

        return iconBitmap;
    }

    /// <summary>
    /// Uses HasFlag, so a part whose Type combines MessageRfc822 with other flags still counts as
    /// an embedded message.
    /// </summary>
    private bool IsMailAttachment(MailCompositionPart attachmentPart)
    {
        return attachmentPart.Type.HasFlag(MailMessagePartTypes.MessageRfc822);
    }
    
    /// <summary>
    /// The file-name test is case-sensitive, while the MIME test lower-cases first. For example,
    /// "invite.ics" matches by name, and "INVITE.ICS" matches only if its MIME type is
    /// application/ics in any letter case.
    /// </summary>
    private bool IsCalendarAttachment(MailCompositionPart attachmentPart)
    {
        if (attachmentPart.FileName is not null && attachmentPart.FileName.EndsWith(".ics"))
        {
            return true;
        }
        
        if (attachmentPart.MimeType is not null && attachmentPart.MimeType.ToLower() == "application/ics")
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// ".vcf" is matched case-sensitively on the file name. The MIME type is compared
    /// case-insensitively with each entry of vcardMimeTypes, and a null MIME type yields false
    /// through "?? false".
    /// </summary>
    private bool IsVCardAttachment(MailCompositionPart attachmentPart)
    {
        if (attachmentPart.FileName is not null && attachmentPart.FileName.EndsWith(".vcf"))
        {
            return true;
        }
        
        if (vcardMimeTypes.Any(mimeType => attachmentPart.MimeType?.Equals(mimeType, StringComparison.OrdinalIgnoreCase) ?? false))
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// The download at Interactive priority is awaited to completion before the content stream is
    /// requested. Because of ConfigureAwait(false), callers may resume off the UI thread after
    /// awaiting this method.
    /// </summary>
    private async Task<Stream> GetContentStreamAsync(IMailAccount mailAccount, int messagePartId)
    {
        await mailAccount
            .DownloadMessagePartContentAsync((ulong)messagePartId, ExecutionPriority.Interactive)
            .ConfigureAwait(false);

        return await mailAccount
            .MessageParts
            .GetContentStream((ulong)messagePartId)
            .ConfigureAwait(false);
    }
    
    /// <summary>
    /// Saves the stream into the temporary account as a message summary and wraps it in summary and
    /// message view-models. It records the original account and part id as the Rfc822 origin, then
    /// asks the view to open a viewer. Any exception is logged and gives false, and
    /// TryOpenAttachmentAsync has no file fallback for this kind.
    /// </summary>
    private async Task<bool> TryOpenMailAttachmentAsync(IMailAccount attachmentAccount, MailAttachmentViewModel attachmentViewModel)
    {
        var opened = false;
        
        try
        {
            var attachmentStream = await GetContentStreamAsync(attachmentAccount, attachmentViewModel.Id);
            
            var mailAccount = mailApplication.GetTempAccount<IMailAccount>();
            var mailMessageSummary = mailAccount.MailMessages.SaveStreamAsSummary(attachmentStream);

            var mailMessageSummaryViewModel = mailMessageSummaryViewModelFactory
                .Create(FolderOptions.ShowSenders, new[] { mailMessageSummary }).First();

            var mailMessageViewModel = mailMessageViewModelFactory.Invoke(mailMessageSummaryViewModel);
            mailMessageViewModel.Rfc822Account = attachmentViewModel.Account;
            mailMessageViewModel.Rfc822MessagePartId = attachmentViewModel.Id;

            await OpenMailViewerWindowInteraction.RaiseAsync(
                new OpenMailViewerWindowNotification
                {
                    MailViewContext = new MailViewContext
                    {
                        SourceAccount = SourceAccount,
                        MailMessage = mailMessageViewModel
                    }
                });

            opened = true;
        }
        catch (Exception exception)
        {
            logger.LogError(exception);
        }
        
        return opened;
    }

    /// <summary>
    /// Hands the stream to the calendar file opener. A part held by the temporary account is opened
    /// against the default account. On failure the error is logged and false is returned, so the
    /// caller falls back to TryOpenAttachmentFileAsync.
    /// </summary>
    private async Task<bool> TryOpenCalendarAttachmentAsync(IMailAccount attachmentAccount, MailAttachmentViewModel attachmentViewModel)
    {
        var opened = false;
        
        try
        {
            var attachmentStream = await GetContentStreamAsync(attachmentAccount, attachmentViewModel.Id);

            var account = attachmentAccount.Account;

            // The comparison uses ==, which for this Account type may be reference equality unless
            // the type overloads it.
            if (account == mailApplication.TempAccount)
            {
                account = mailApplication.DefaultAccount;
            }

            calendarFileOpener.OpenCalendarFile(account, attachmentStream);

            opened = true;
        }
        catch (Exception exception)
        {
            logger.LogError($"Opening .ICS file {attachmentViewModel.MailAttachment.FileName} with mime type {attachmentViewModel.MailAttachment.MimeType} and ID {attachmentViewModel.MailAttachment.ContentId} of Message part ID {attachmentViewModel.MailAttachment.MessagePartId} failed becase of the following error:", exception);
            logger.LogInfo("Opening the Calendar file failed, proceeding with regualr file opening logic.");
        }
        
        return opened;
    }
    
    /// <summary>
    /// Reads the whole part as text with StreamReader's default encoding; disposing the reader also
    /// disposes the stream. Unlike the calendar path, the temporary account is passed on unchanged.
    /// Failure is logged and returns false, which leads to the file fallback.
    /// </summary>
    private async Task<bool> TryOpenVCardAttachmentAsync(IMailAccount attachmentAccount, MailAttachmentViewModel attachmentViewModel)
    {
        var opened = false;
        
        try
        {
            var attachmentStream = await GetContentStreamAsync(attachmentAccount, attachmentViewModel.Id);

            var vcardAsString = string.Empty;

            using (var reader = new StreamReader(attachmentStream))
            {
                vcardAsString = reader.ReadToEnd();
            }

            var account = attachmentAccount.Account;

            await OpenVCardInteractionRequest.RaiseAsync(new OpenVCardStreamEventArgs(account, vcardAsString));

            opened = true;
        }
        catch (Exception exception)
        {
            logger.LogError($"Opening file {attachmentViewModel.MailAttachment.FileName} with mime type {attachmentViewModel.MailAttachment.MimeType} and ID {attachmentViewModel.MailAttachment.ContentId} of Message part ID {attachmentViewModel.MailAttachment.MessagePartId} failed becase of the following error:", exception);
            logger.LogInfo("Opening the VCard file failed, proceeding with regualr file opening logic.");
        }
        
        return opened;
    }

    /// <summary>
    /// Writes the part to a temp file and opens it. Each open gets its own new GUID folder, so
    /// attachments with the same name never overwrite each other; for example, "report.pdf" lands
    /// in AttachmentsCacheDirectory\&lt;new guid&gt;\report.pdf. Both branches of the exception
    /// handling only log and return false.
    /// </summary>
    private async Task<bool> TryOpenAttachmentFileAsync(IMailAccount attachmentAccount, MailAttachmentViewModel attachmentViewModel)
    {
        var opened = false;
        
        try
        {
            var guid = Guid.NewGuid().ToString();
            var tempPath = $"{settings.AttachmentsCacheDirectory}\\{guid}\\{attachmentViewModel.FileName.Name}";
            // Creates the GUID folder, and any missing parents, before the FileStream opens the
            // path.
            Directory.CreateDirectory(Path.GetDirectoryName(tempPath));

            // The write stream is closed before the attributes change and before the file is
            // opened, so the opening application does not meet an open handle from this process.
            using (var fileStream = new FileStream(tempPath, FileMode.Create))
            {
                await attachmentAccount.MessageParts.WriteContentAsync((ulong)attachmentViewModel.Id, fileStream);
            }
            
            // Adds ReadOnly to the existing attributes rather than replacing them.
            File.SetAttributes(tempPath, File.GetAttributes(tempPath) | FileAttributes.ReadOnly);

            var attachmentFile = new FileInfo(tempPath);

            if (attachmentFile is not null)
            {
                await OpenFileAsync(attachmentFile, attachmentViewModel);
                opened = true;
            }
            else
            {
                var error = new Notification(OfficeStrings.OSM_ErrorDialogCaption, OfficeStrings.OSM_CannotDownloadAttachmentContentErrorMessage);
                await NotificationDialogInteraction.RaiseAsync(error);
            }
        }
        catch (IOException ioException)
        {
            logger.LogError(ioException);
        }
        catch (Exception exception)
        {
            logger.LogError(exception);
        }
        
        return opened;
    }
    
    /// <summary>
    /// Works on the first selected attachment, which the command guarantees is the only one. It
    /// returns false when nothing is selected or the account cannot be resolved. Checks run in a
    /// fixed order: embedded message, then calendar, then vCard, then plain file. A locked feature
    /// returns false at once, with no file fallback.
    /// </summary>
    protected async Task<bool> TryOpenAttachmentAsync()
    {
        var opened = false;
        
        var attachmentViewModel = Attachments.FirstOrDefault(x => x.IsSelected);
        
        if (attachmentViewModel is not null)
        {
            var attachmentAccount = mailApplication.GetMailAccount(attachmentViewModel.Account);
            
            if (attachmentAccount is not null)
            {
                if (IsMailAttachment(attachmentViewModel.MailAttachment))
                {
                    if (MiraLor.EldaNix.Current.FeatureIsLocked("Open EML"))
                    {
                        return false;
                    }
                    
                    opened = await TryOpenMailAttachmentAsync(attachmentAccount, attachmentViewModel);
                }
                else if (IsCalendarAttachment(attachmentViewModel.MailAttachment))
                {
                    if (MiraLor.EldaNix.Current.FeatureIsLocked("Open ICS"))
                    {
                        return false;
                    }
                    
                    opened = await TryOpenCalendarAttachmentAsync(attachmentAccount, attachmentViewModel);
                    
                    if (!opened)
                    {
                        opened = await TryOpenAttachmentFileAsync(attachmentAccount, attachmentViewModel);
                    }
                }
                else if (IsVCardAttachment(attachmentViewModel.MailAttachment))
                {
                    if (MiraLor.EldaNix.Current.FeatureIsLocked("Open vCard"))
                    {
                        return false;
                    }
                    
                    opened = await TryOpenVCardAttachmentAsync(attachmentAccount, attachmentViewModel);
                    
                    if (!opened)
                    {
                        opened = await TryOpenAttachmentFileAsync(attachmentAccount, attachmentViewModel);
                    }
                }
                else
                {
                    opened = await TryOpenAttachmentFileAsync(attachmentAccount, attachmentViewModel);
                }
            }
        }
        
        return opened;
    }
    
    /// <summary>
    /// The extension is compared case-insensitively, so "Note.EML" follows the mail-viewer path in
    /// the same way as an embedded message. Other files go to the shell's default handler. A
    /// Win32Exception, which Process.Start throws for example when no application is associated, is
    /// turned into an error dialog.
    /// </summary>
    private async Task OpenFileAsync(FileInfo attachmentFile, MailAttachmentViewModel attachmentViewModel)
    {
        if (string.Compare(attachmentFile.Extension, ".eml", ignoreCase: true) == 0)
        {
            if (MiraLor.EldaNix.Current.FeatureIsLocked("Open EML"))
            {
                return;
            }
            
            var fileStream = File.Open(attachmentFile.FullName, FileMode.Open, FileAccess.Read);
            
            var mailAccount = mailApplication.GetTempAccount<IMailAccount>();
            var mailMessageSummary = mailAccount.MailMessages.SaveStreamAsSummary(fileStream);

            var mailMessageSummaryViewModel = mailMessageSummaryViewModelFactory
                .Create(FolderOptions.ShowSenders, new[] { mailMessageSummary }).First();

            var mailMessageViewModel = mailMessageViewModelFactory.Invoke(mailMessageSummaryViewModel);
            mailMessageViewModel.Rfc822Account = attachmentViewModel.Account;
            mailMessageViewModel.Rfc822MessagePartId = attachmentViewModel.Id;

            await OpenMailViewerWindowInteraction.RaiseAsync(
                new OpenMailViewerWindowNotification
                {
                    MailViewContext = new MailViewContext
                    {
                        SourceAccount = SourceAccount,
                        MailMessage = mailMessageViewModel
                    }
                });
        }
        else
        {
            try
            {
                // UseShellExecute must be true so that a document path opens through its file
                // association.
                Process.Start(new ProcessStartInfo {FileName = attachmentFile.FullName, UseShellExecute = true});
            }
            catch (System.ComponentModel.Win32Exception)
            {
                ShowFailedToOpenAttachmentErrorDialog();
            }
        }
    }

    /// <summary>
    /// The dialog is raised fire-and-forget; ErrorHandler.DoNothing discards any failure of the
    /// dialog task.
    /// </summary>
    private void ShowFailedToOpenAttachmentErrorDialog()
    {
        Notification notification = new Notification(
            OfficeStrings.OSM_OpenAttachmentFailedTitle,
            OfficeStrings.OSM_OpenAttachmentFailedMessage);

        ErrorDialogInteraction.RaiseAsync(notification).Forget(ErrorHandler.DoNothing);
    }

    /// <summary>
    /// With exactly one selected attachment, it shows a save dialog that suggests the attachment's
    /// name; a null result means the user cancelled. Otherwise the selection goes to the folder
    /// download. If the account does not resolve, nothing is saved and no message appears.
    /// Exceptions in the save path become an error dialog.
    /// </summary>
    private async void OnSaveAttachments()
    {
        var attachments = Attachments.Where(x => x.IsSelected).ToList();

        MailAttachmentViewModel attachmentViewModel = attachments.Count == 1 ? attachments.FirstOrDefault() : null;

        if (attachmentViewModel != null)
        {
            var saveAsFilename = intputOutputService.SaveFileDialog(
                null, attachmentViewModel.FileName.Name, OfficeStrings.OSM_SaveAttachmentAsTitle);

            if (saveAsFilename != null)
            {
                try
                {
                    var mailAccount = mailApplication.GetMailAccount(attachmentViewModel.Account);

                    if (mailAccount is not null)
                    {
                        var attachmentStream = await GetContentStreamAsync(mailAccount, attachmentViewModel.Id);

                        if (attachmentStream is not null)
                        {
                            // The copy runs on the thread pool so that writing a large attachment
                            // does not block the UI. Both streams are disposed inside that work
                            // item.
                            await Task.Run(() =>
                            {
                                using (attachmentStream)
                                using (FileStream fileStream = new FileStream(saveAsFilename, FileMode.Create))
                                {
#pragma warning disable MA0136, VSTHRD103
                                    attachmentStream.CopyTo(fileStream);
#pragma warning restore MA0136, VSTHRD103
                                }
                            });
                        }
                        else
                        {
                            var error = new Notification(OfficeStrings.OSM_ErrorDialogCaption, OfficeStrings.OSM_CannotDownloadAttachmentContentErrorMessage);
                            await NotificationDialogInteraction.RaiseAsync(error);
                        }
                    }
                }
                catch (Exception exception)
                {
                    ShowFailedToSaveAttachmentErrorDialog(exception);
                }
            }
        }
        else
        {
            TaskExtensions.Forget(OnDownloadAttachments(attachments), logger);
        }
    }

    /// <summary>
    /// Shows the exception's Message text as the dialog body. Any failure in raising the dialog
    /// goes to the logger.
    /// </summary>
    private void ShowFailedToSaveAttachmentErrorDialog(Exception exception)
    {
        Notification notification = new Notification(
            OfficeStrings.OSM_ErrorDialogCaption,
            exception.Message);
        
        TaskExtensions.Forget(ErrorDialogInteraction.RaiseAsync(notification), logger);
    }
            
    /// <summary>
    /// Passes the whole Attachments collection, selected or not.
    /// </summary>
    private void OnDownloadAll()
    {
        TaskExtensions.Forget(OnDownloadAttachments(Attachments), logger);
    }

    /// <summary>
    /// Asks for a folder first, and continues only on OK. The account is resolved from the first
    /// attachment and used for every attachment in the list. Each name is made unique in the
    /// folder, and its path is recorded before writing. Explorer opens with the files selected only
    /// if every attachment succeeded; otherwise a single error notification is shown.
    /// </summary>
    private async Task OnDownloadAttachments(IList<MailAttachmentViewModel> attachments)
    {
        var dialogResult = await OpenFolderDialogInteraction.RaiseAsync(OfficeStrings.OSM_SelectFolderToSaveAttachments);

        if (attachments is not null && dialogResult.Result == MessageBoxResult.OK)
        {
            var attachmentViewModel = attachments.FirstOrDefault();
            var mailAccount = mailApplication.GetAccount<IMailAccount>(attachmentViewModel?.Account);
            
            var savedFiles = new List<string>();

            if (mailAccount != null)
            {
                var folderName = dialogResult.Data;

                bool allBodiesFetchedSuccessfully = true;

                foreach (var attachment in attachments)
                {
                    var fileName = attachment.FileName;

                    // Replaces the name with one not already present in the folder, so an existing
                    // file, or an earlier attachment with the same name, is not overwritten.
                    fileName = FileNameExtensions.GenerateNonExistingFileName(fileName, folderName);

                    var path = Path.Combine(folderName, fileName.Name);

                    savedFiles.Add(path);

                    Stream attachmentStream = null;

                    try
                    {
                        attachmentStream = await GetContentStreamAsync(mailAccount, attachment.Id);

                        if (attachmentStream is not null)
                        {
                            // Only the file stream is disposed inside the work item. The content
                            // stream is disposed in the finally block, whether the copy succeeded
                            // or failed.
                            await Task.Run(() =>
                            {
                                using (var fileStream = new FileStream(path, FileMode.Create))
                                {
#pragma warning disable MA0136, VSTHRD103
                                    attachmentStream.CopyTo(fileStream);
#pragma warning restore MA0136, VSTHRD103
                                }
                            });
                        }
                        else
                        {
                            // A null stream marks the batch as failed but does not stop the loop,
                            // so the remaining attachments are still written.
                            allBodiesFetchedSuccessfully = false;
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.LogError(exception);
                        allBodiesFetchedSuccessfully = false;
                    }
                    finally
                    {
#pragma warning restore VSTHRD102
                        attachmentStream?.Dispose();
                    }
                }

                if (allBodiesFetchedSuccessfully)
                {
                    WindowsExplorer.OpenFolderAndSelectFiles(folderName, savedFiles.ToArray());
                }
                else
                {
                    var error = new Notification(OfficeStrings.OSM_ErrorDialogCaption, OfficeStrings.OSM_CannotDownloadOneOfTheAttachmentContentsErrorMessage);
                    await NotificationDialogInteraction.RaiseAsync(error);
                }
            }
        }
    }

    private string GetAvailableFileName(string folderName, string desiredFileName)
    {
        var fileName = Path.Combine(folderName, desiredFileName);
        var nCopies = 1;

        while (File.Exists(fileName))
        {
            fileName = Path.Combine(folderName, $"{Path.GetFileNameWithoutExtension(desiredFileName)} ({nCopies}){Path.GetExtension(desiredFileName)}");
            nCopies++;
        }

        return Path.GetFileName(fileName);
    }

    /// <summary>
    /// Starts false. Nothing in this class sets it back to false once AccountRemoved has become
    /// true.
    /// </summary>
    private bool accountRemoved = false;

    /// <summary>
    /// Compared in AccountRemoving and passed to the viewer windows. While it is null, removing an
    /// account never disables this view-model.
    /// </summary>
    protected Account SourceAccount { get; set; }
    /// <summary>
    /// Set raises the change only when the value actually changes. Only then are the commands and
    /// CanDownloadAll refreshed.
    /// </summary>
    protected bool AccountRemoved
    {
        get => accountRemoved;
        set
        {
            if (Set(ref accountRemoved, value))
            {
                RaiseAttachmentRelatedEvents();
                RaisePropertyChanged(nameof(CanDownloadAll));
            }
        }
    }


    /// <summary>
    /// Runs for each account being removed, and only a match with SourceAccount disables the
    /// attachment commands.
    /// </summary>
    private void AccountRemoving(object sender, AccountEventArgs args)
    {
        if (SourceAccount != null && SourceAccount == args.Account)
        {
            AccountRemoved = true;
        }
    }

    /// <summary>
    /// Mirrors DownloadAllCommand's CanExecute for bindings that need a plain boolean. It is
    /// notified from RaiseAttachmentRelatedEvents and from the AccountRemoved setter.
    /// </summary>
    public bool CanDownloadAll
    {
        get { return HasAttachments && !AccountRemoved; }
    }

    #region Const
    /// <summary>
    /// Compared case-insensitively in IsVCardAttachment.
    /// </summary>
    private static readonly string[] vcardMimeTypes =
[
        "text/vcard",
        "text/x-vcard"
    ];
    #endregion Const

}
