/*
 * Backs the file menu's info page. It gathers the current document's location, properties and
 * authors and, when versions can be managed, the drive details (owner name and photo) that enable
 * the manage-versions command. Load takes the document from the provider and runs property loading
 * and drive loading together. A document-info change re-runs only the properties, and a save
 * re-runs only the drive details. fileDetails is shared state: only a successful drive load sets
 * it, it gates ManageVersionsCommand, and it supplies the key and name used by the versions dialog
 * and by reopening a chosen version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.InstanceRunner;
using MiraLor.PubSubEvents;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Info;

public class InfoViewModel : BindableBase, IDisposable
{
    private readonly IBrivoViaService brivoViaService;
    private readonly IFileLocationFactory fileLocationFactory;

    private readonly IShowFileVersionsDialog dialogService;
    /// <summary>
    /// Called on each load and event rather than cached, so every refresh works on whatever
    /// document the provider returns at that moment.
    /// </summary>
    private readonly Func<OfficeDocumentViewModel> documentViewModelProvider;
    private AuthorInfoViewModel authorsInfoViewModel;
    private BindingList<FileMenuInfoPropertyViewModel> fileMenuDocumentProperties;
    private OfficeDocumentViewModel document;

    /// <summary>
    /// Set to true only by LoadFromDetails, together with DriveInfoLoaded; nothing here resets it.
    /// </summary>
    private bool sharedInfoLoaded;
    private bool driveInfoLoaded;
    private string ownerName;
    private bool disposed;
    private ImageSource profileImage;
    /// <summary>
    /// Null until the first successful drive load, which keeps ManageVersionsCommand disabled; a
    /// later failed load leaves the earlier value in place.
    /// </summary>
    private FileDetails fileDetails;
    private readonly IRecoveryFilesManager recoveryFilesManager;
    private readonly IProfileImages profileImages;
    private SubscriptionToken reloadDocumentInfoSubscription;
    private SubscriptionToken updateInfoSubscription;

    public InfoViewModel(
        IEventAggregator eventAggregator,
        IFileLocationFactory fileLocationFactory,
        IBrivoViaService brivoViaService,
        IRecoveryFilesManager recoveryFilesManager,
        IProfileImages profileImages,
        IApplicationModeViewModel applicationMode,
        IShowFileVersionsDialog dialogService,
        Func<OfficeDocumentViewModel> documentViewModelProvider,
        bool canManageFileVersion)
    {
        this.fileLocationFactory = fileLocationFactory;
        this.brivoViaService = brivoViaService;
        this.recoveryFilesManager = recoveryFilesManager;
        this.profileImages = profileImages;
        ApplicationMode = applicationMode;
        this.dialogService = dialogService;
        this.documentViewModelProvider = documentViewModelProvider;
        // CanExecute tests fileDetails, but ObservesProperty re-raises CanExecuteChanged whenever
        // DriveInfoLoaded changes, and LoadFromDetails sets fileDetails just before raising that
        // flag.
        ManageVersionsCommand = new DelegateCommand(ManageVersions, CanExecuteManageVersions)
                .ObservesProperty(() => DriveInfoLoaded);
        // Without an aggregator, no reload happens on info changes or saves, and Dispose finds
        // both tokens null.
        if (eventAggregator is not null)
        {
            reloadDocumentInfoSubscription = eventAggregator.GetEvent<DocumentInfoChangedEvent>().Subscribe(ReloadDocumentInfo);
            updateInfoSubscription = eventAggregator.GetEvent<DocumentSavedEvent>().Subscribe(UpdateFileInfo);
        }
        // Hands CloseFileMenuOnSuccess to the command, so a result reported through it closes the
        // file menu only when it is true.
        CloseFileMenuOnSuccessCallback = new CallbackWithResultCommand(null, CloseFileMenuOnSuccess);
        CanManageFileVersion = canManageFileVersion;
    }

    #region Events

    public event EventHandler RequestCloseFileMenu;

    #endregion

    public BindingList<FileMenuInfoPropertyViewModel> FileMenuDocumentProperties
    {
        get => fileMenuDocumentProperties;
        private set => this.SetProperty(ref fileMenuDocumentProperties, value);
    }

    public AuthorInfoViewModel AuthorsInfoViewModel
    {
        get => authorsInfoViewModel;
        private set => this.SetProperty(ref authorsInfoViewModel, value);
    }

    public OfficeDocumentViewModel Document
    {
        get => document;
        private set => this.SetProperty(ref document, value);
    }

    public string OwnerName
    {
        get => ownerName;
        private set => this.SetProperty(ref ownerName, value);
    }

    public bool SharedInfoLoaded
    {
        get => sharedInfoLoaded;
        private set => this.SetProperty(ref sharedInfoLoaded, value);
    }

    /// <summary>
    /// An raster image representing the user's profile
    /// </summary>
    public ImageSource ProfileImage
    {
        get => profileImage;
        private set => this.SetProperty(ref profileImage, value);
    }

    public ICommand ManageVersionsCommand { get; }

    public CallbackWithResultCommand CloseFileMenuOnSuccessCallback { get; }

    public bool DriveInfoLoaded
    {
        get => driveInfoLoaded;
        private set => this.SetProperty(ref driveInfoLoaded, value);
    }

    public bool CanManageFileVersion { get; }

    public IApplicationModeViewModel ApplicationMode { get; }

    /// <summary>
    /// Only cloud keys, shared links and local files with a mapped cloud copy trigger a load. All
    /// failures are swallowed. DriveInfoLoaded then stays false, and fileDetails keeps any earlier
    /// value. A shared link's details load with no one signed in only where sharedLinkSignedOut is
    /// true.
    /// </summary>
    public async Task LoadDriveFileInfo(OfficeDocumentViewModel document, bool sharedLinkSignedOut = true)
    {
        try
        {
            // Only these three key kinds trigger a load; a local file with no mapped cloud copy,
            // or any other key, loads nothing and leaves the flags untouched.
            if (document.CurrentFile.FileKey is CloudFileKey cloudFile)
            {
                await LoadDriveInfo(cloudFile.FileId.Account, cloudFile.FileId.FileKey);
            }
            else if (document.CurrentFile.FileKey is SharedLinkKey sharedFile)
            {
                // True (the default) lets shared links load details even when no user is signed in.
                await LoadDriveInfo(sharedFile.FileId.Account, sharedFile.FileId.FileKey, sharedLinkSignedOut);
            }
            else if (document.CurrentFile.FileKey is LocalFileKey localFile && localFile.MappedFile is not null)
            {
                await LoadDriveInfo(localFile.MappedFile.Account, localFile.MappedFile.FileKey);
            }
        }
        catch
        {
            // ignored
        }
    }

    public void Dispose()
    {
        // Dispose(true) releases both event subscriptions; repeated calls return early on the
        // disposed flag.
        Dispose(true);
    }

    /// <summary>
    /// loadSharedInfo, when given, replaces LoadDriveFileInfo as the drive-details step.
    /// </summary>
    public virtual async Task Load(Func<OfficeDocumentViewModel, Task> loadSharedInfo = null)
    {
        var doc = documentViewModelProvider();
        Document = doc;
        if (doc is not null)
        {
            var tasks = new List<Task>();
            tasks.Add(LoadProperties(doc));
            // Drive details are skipped when versions cannot be managed, while the document is
            // saving, or when it has no current file, so in those cases only properties load.
            if (CanManageFileVersion && doc.IsSaving is false && doc.CurrentFile is not null)
            {
                tasks.Add(loadSharedInfo != null ? loadSharedInfo(doc) : LoadDriveFileInfo(doc));
            }

            // Both steps run concurrently; LoadDriveFileInfo swallows its own failures, while
            // LoadProperties only guards the location lookup.
            await Task.WhenAll(tasks);
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }
        if (disposing)
        {
            reloadDocumentInfoSubscription?.Dispose();
            updateInfoSubscription?.Dispose();
        }

        disposed = true;
    }

    protected virtual void OnRequestCloseFileMenu(EventArgs args)
    {
        RequestCloseFileMenu?.Invoke(this, args);
    }

    /// <summary>
    /// Rebuilds authors and properties from the provider's current document; drive details are left
    /// as they are.
    /// </summary>
    private async void ReloadDocumentInfo(AuthorsViewModel authors)
    {
        var doc = documentViewModelProvider();
        if (doc is not null)
        {
            await LoadProperties(doc);
        }
    }

    /// <summary>
    /// Builds a fresh list on each call: the location entry first, if one is available, then
    /// whatever LoadDocumentProperties adds, and only then publishes the list, so the binding
    /// receives the completed list.
    /// </summary>
    private async Task LoadProperties(OfficeDocumentViewModel documentVm)
    {
        var authors = documentVm.Authors;
        AuthorsInfoViewModel = new AuthorInfoViewModel(authors, ApplicationMode);

        BindingList<FileMenuInfoPropertyViewModel> properties = new BindingList<FileMenuInfoPropertyViewModel>();

        LocationViewModel location = null;
        // A failed location lookup is dropped so the other properties still appear, just without a
        // location row.
        try
        {
            location = await fileLocationFactory.GetLocationProperty();
        }
        catch
        {
            // ignored
        }

        if (location is not null)
        {
            properties.Add(location);
        }

        documentVm.LoadDocumentProperties(properties);
        FileMenuDocumentProperties = properties;
    }

    /// <summary>
    /// The profile image is awaited before any state changes, so if it throws, the owner name,
    /// details and both flags keep their previous values.
    /// </summary>
    private async Task LoadFromDetails(FileDetails fileDetails, CancellationToken ct)
    {
        ProfileImage = await profileImages.GetUserProfileImage(fileDetails.OwnerProfile.Id, fileDetails.OwnerProfile.PhotoUrl, ct);
        OwnerName = fileDetails.OwnerProfile.Name;
        // Assigned through this because the parameter shadows the field.
        this.fileDetails = fileDetails;
        SharedInfoLoaded = true;
        DriveInfoLoaded = true;
    }

    private void ManageVersions()
    {
        // Uses the signed-in user's credentials; fileDetails is non-null here because
        // CanExecuteManageVersions blocks the command until it is set.
        var manager = brivoViaService.User.Account;
        var token = brivoViaService.User.Token;
        var parameters = new VersionHistoryParameters(manager, token, fileDetails.Key, fileDetails.Name);

        dialogService.ShowFileVersionsDialog(parameters, dialogResult =>
        {
            // Only a VersionHistoryResult acts; any other result, including none, leaves the menu
            // open and opens nothing.
            if (dialogResult is VersionHistoryResult result)
            {
                // The file menu is closed before the chosen version is activated or opened.
                OnRequestCloseFileMenu(EventArgs.Empty);

                var cloudFileKey = new CloudFileKey(manager, fileDetails.Account, fileDetails.Key, result.VersionId);
                // If an already open instance for this exact version key can be activated, no new
                // revision is opened.
                bool tryActivateVersionInstance = WindowActivator.TryActivateOpenedFile(cloudFileKey, recoveryFilesManager);
                if (!tryActivateVersionInstance)
                {
                    var fileNameBuilder = new VersionNameBuilder();
                    // The opened revision's file name is built from the version index and the
                    // file's name.
                    var fileName = fileNameBuilder.Build(result.VersionIndex, fileDetails.Name);
                    Runner.OpenCloudFileRevision(cloudFileKey.Account, cloudFileKey.FileId.Account, cloudFileKey.FileId.FileKey, result.VersionId, fileName);
                }
            }
        });
    }

    private bool CanExecuteManageVersions()
    {
        return fileDetails is not null;
    }

    /// <summary>
    /// Clears DriveInfoLoaded first, so the command state is re-evaluated during each reload. A
    /// signed-in user gets the authenticated call. When no one is signed in, only isSharedLink true
    /// uses the credential-free call; for example, a signed-out user with a cloud key loads nothing
    /// and the flag stays false.
    /// </summary>
    private async Task LoadDriveInfo(string account, string key, bool isSharedLink = false)
    {
        DriveInfoLoaded = false;
        if (brivoViaService.User.IsLogged)
        {
            var file = await brivoViaService.Api.FileDetails(brivoViaService.User.Account, brivoViaService.User.Token, account, key, CancellationToken.None);
            await LoadFromDetails(file, CancellationToken.None);
        }
        else if (isSharedLink)
        {
            var fileDetails = await brivoViaService.Api.FileDetails(account, key, CancellationToken.None);
            await LoadFromDetails(fileDetails, CancellationToken.None);
        }
    }

    protected void CloseFileMenuOnSuccess(bool operationSucceeded)
    {
        if (operationSucceeded)
        {
            OnRequestCloseFileMenu(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Runs after a document-saved event and reloads drive details only, skipping documents without
    /// a current file.
    /// </summary>
    private async void UpdateFileInfo()
    {
        var doc = documentViewModelProvider();
        if (doc is not null && doc.CurrentFile is not null)
        {
            await LoadDriveFileInfo(doc);
        }
    }
}
