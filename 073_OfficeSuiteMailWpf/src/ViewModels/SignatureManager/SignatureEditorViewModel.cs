/*
 * Drives the signature content editor. It holds the spell-check, emoji and URL-handling view
 * models it is given, and starts a language-detection timer once the editor reports it is
 * initialised. Images picked from a file dialog or pasted from the clipboard are turned into
 * base64 data URIs and passed to SignatureEditorInteractions for insertion, so that property must
 * be assigned before either path runs. Content editing in the editor context follows premium
 * status at construction, and Cleanup disposes the timer.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.SignatureEditor;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Emojis;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UrlChangeHandlerViewModel = GalreRex.Organizer.Wpf.ViewModels.UrlChangeHandlerViewModel;
using static OfficeSuite.Localization.Resources.OfficeStrings;

namespace OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;

public class SignatureEditorViewModel : BindableBase
{
    private readonly IInputOutputService inputOutputService;
    private readonly ILogger logger;
    private readonly IClipboard clipboard;
    private readonly DetectLanguageTimer detectLanguageTimer;
    private bool canEditContent;
    private SignatureEditorContext signatureContext;
    private IContentProvider? contentProvider;
    /// <summary>
    /// 20971520 bytes is 20 × 1024 × 1024, so a file of exactly 20 MiB is still accepted.
    /// </summary>
    private const int MaxAttachmentSize = 20971520;

    public InteractionRequest<QuareFen.Wpf.InteractionRequest.Notification, QuareFen.Wpf.Dialogs.MessageBoxResult> NotificationDialogInteraction { get; } = new();

    public SignatureEditorViewModel(CurrentUserViewModel currentUserViewModel, UrlChangeHandlerViewModel urlChangeHandlerViewModel, SpellCheckViewModel spellCheckViewModel, InsertEmojiViewModel insertEmojiViewModel, IDispatcher dispatcher, IInputOutputService inputOutputService, ILogger logger, IClipboard clipboard, MiraLor.AppMode.IApplicationModeViewModel applicationMode)
    {
        this.inputOutputService = inputOutputService;
        this.logger = logger;
        this.clipboard = clipboard;
        ApplicationMode = applicationMode;
        CurrentUserViewModel = currentUserViewModel;
        UrlChangeHandler = urlChangeHandlerViewModel;
        SpellCheckViewModel = spellCheckViewModel;
        InsertEmojiViewModel = insertEmojiViewModel;
        detectLanguageTimer = new DetectLanguageTimer(spellCheckViewModel, dispatcher, logger);

        // The context's CanEditContent is fixed from premium status here and is independent of
        // this class's own CanEditContent property.
        SignatureEditorContext = new SignatureEditorContext
        {
            CanEditContent = currentUserViewModel.IsPremium,
        };
        EditorInitializedCommand = new DelegateCommand(EditorInitialized);
        InsertPictureCommand = new DelegateCommand(InsertPictureExecuted) { IsActive = true };
        ImagePastedCommand = new DelegateCommand(OnImagePasted);
    }

    public DelegateCommand EditorInitializedCommand { get; }
    private void EditorInitialized()
    {
        // The timer start is not awaited; its failures go to Forget with the logger.
        detectLanguageTimer.Start().Forget(logger);
    }

    public void Cleanup()
    {
        detectLanguageTimer.Dispose();
    }

    public InsertEmojiViewModel InsertEmojiViewModel { get; }

    public MiraLor.AppMode.IApplicationModeViewModel ApplicationMode { get; }

    public SpellCheckViewModel SpellCheckViewModel { get; }

    public CurrentUserViewModel CurrentUserViewModel { get; }

    public UrlChangeHandlerViewModel UrlChangeHandler { get; }

    public ISignatureEditorInteractions SignatureEditorInteractions { get; set; }

    public bool CanEditContent
    {
        get => canEditContent;
        set => SetProperty(ref canEditContent, value);
    }

    public SignatureEditorContext SignatureEditorContext
    {
        get => signatureContext;
        set => SetProperty(ref signatureContext, value);
    }

    public IContentProvider? ContentProvider
    {
        get => contentProvider;
        // The same provider is pushed to the spell checker so both read the same content; no
        // change notification is raised.
        set
        {
            contentProvider = value;
            SpellCheckViewModel.ContentProvider = value;
        }
    }

    public ICommand InsertPictureCommand { get; }

    private void InsertPictureExecuted()
    {
        try
        {
            var imagePath = inputOutputService.OpenImageDialog(OSM_Mail_InsertPictureDialogTitle);
            // A null or empty path (dialog cancelled) inserts nothing. Exceptions from the dialog
            // itself are logged by the catch below.
            if(!string.IsNullOrEmpty(imagePath))
            {
                InsertPictureExecutedAsync(imagePath).Forget(logger);
            }
        }
        catch(Exception ex)
        {
            logger.LogError(ex);
        }
    }

    internal async Task InsertPictureExecutedAsync(string imagePath)
    {
        var fileInfo = new System.IO.FileInfo(imagePath);
        // Files over the limit show a notification and insert nothing.
        if(fileInfo.Length > MaxAttachmentSize)
        {
            var notification = new QuareFen.Wpf.InteractionRequest.Notification(OSM_AttachTooBigFileCaption, OSM_AttachTooBigImageMessage);
            await NotificationDialogInteraction.RaiseAsync(notification);
        }
        else
        {
            var imageStreamResult = await ImageUtils.GetImageStreamAsync(imagePath);
            using(var memoryStream = imageStreamResult.Stream)
            {
                string mimeType = imageStreamResult.Format.GetMimeType();
                string base64String = Convert.ToBase64String(memoryStream.ToArray());
                // The subtype is the part of the MIME type after the slash: "image/jpeg" yields
                // "data:image/jpeg;base64,…".
                string base64ImageString = $"data:image/{mimeType.Split('/')[1]};base64,{base64String}";
                SignatureEditorInteractions.InsertBase64Image(base64ImageString);
            }
        }
    }

    public DelegateCommand ImagePastedCommand { get; }

    private void OnImagePasted()
    {
        try
        {
            var imageContent = clipboard.GetImageRaw();

            // Every recognised clipboard format is labelled png.
            if(imageContent?.DataStream != null && imageContent?.Format != ImageClipboardFormat.None)
            {
                var format = "png";

                using(var imageStream = imageContent.DataStream)
                {
                    var base64String = Convert.ToBase64String(imageContent.DataStream.ToArray());
                    var base64ImageString = $"data:image/{format};base64,{base64String}";

                    SignatureEditorInteractions.InsertBase64Image(base64ImageString);
                }
            }
        }
        catch(Exception ex) when(ex is System.IO.FileNotFoundException || ex is System.IO.DirectoryNotFoundException)
        {
            logger.LogError($"Error while pasting image: {ex.Message}");
        }
        catch(Exception ex)
        {
            logger.LogError(ex);
        }
    }
}
