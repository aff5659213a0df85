/*
 * Backs the open dialog. The constructor wires up drag-and-drop and reads the file filter from the
 * main window's view model. OnDialogOpened takes the file menu, messenger and recovery manager
 * from OpenDialogParameters. It then builds the options view model with this class's open
 * callbacks and subscribes Close and Hide to the messenger's OpenDialogClosedEvent and
 * DialogHiddenEvent. Every open path checks for an already-open file, closes this dialog and the
 * file menu, then awaits the editor window and shows any exception as a message. OnDialogOpened
 * must run first, since messenger, fileMenu and recoveryFilesManager are null until then.
 */
using System.IO;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.DialogServices;
using MiraLor.EventArguments;
using MiraLor.FileDialogs;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.RecentFiles.ViewModels;
using MiraLor.Utils;
using OfficeSuite.Settings;
using PDFCommon;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.PubSubEvents;
using Prism.Commands;
using Prism.Events;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;

namespace PDFEditorApp.ViewModels;

public class OpenDialogViewModel : DialogAware
{
    private readonly string fileFilter;
    private ExtraAction feature;
    private IFileMenu fileMenu;
    private IEventAggregator messenger;
    private IRecoveryFilesManager recoveryFilesManager;
    private bool isVisible;

    /// <summary>
    /// Application.Current.MainWindow must exist here. If its DataContext is not an
    /// OfficeWindowViewModel, fileFilter stays null and is passed on as null.
    /// </summary>
    public OpenDialogViewModel()
    {
        DropFilesCommand = new DelegateCommand<EventToCommandArgs>(
            (parameters) => DropFiles(parameters));
        if (Application.Current.MainWindow.DataContext is MiraLor.ViewModels.OfficeWindowViewModel model)
        {
            fileFilter = model.FileOpenExtensions();
        }
    }

    public OpenDialogOptionVisitorViewModel OptionVisitorViewModel { get; private set; }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // Parameters of any other type leave the dialog unconfigured: no title, no options view
        // model and no subscriptions.
        if (parameters is not OpenDialogParameters openParams)
            return;

        Title = OfficeSuite.Localization.LocalizersRegistry.Localize("miStartFileMenuOpen");

        IsVisible = true;
        Feature = openParams.Feature;
        fileMenu = openParams.FileMenu;
        messenger = openParams.Messenger;
        recoveryFilesManager = openParams.RecoveryFilesManager;
        var settingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();

        var telreZoIntegration = ServiceLocator.Current.GetInstance<MiraLor.Cloud.ITelreZoIntegration>();
        
        OptionVisitorViewModel = new OpenDialogOptionVisitorViewModel(
            openParams.FileMenu,
            openParams.RecentFilesViewModel,
            messenger,
            openParams.UrlBuilder,
            MiraLor.EldaNix.Current.LastUsedDocumentStore,
            recoveryFilesManager,
            OpenDriveFile,
            OpenLocalFile,
            OpenFileFromDirectory,
            settingsRepository,
            fileFilter, telreZoIntegration);

        // Called only after all fields are assigned, because the options view model's callbacks
        // read fileMenu, messenger and recoveryFilesManager.
        OptionVisitorViewModel.RefreshSelectedOption();

        // Both subscriptions are removed again in Close. If the dialog ends any other way, they
        // stay registered.
        messenger.GetEvent<OpenDialogClosedEvent>().Subscribe(Close);
        messenger.GetEvent<DialogHiddenEvent>().Subscribe(Hide);
    }

    /// <summary>
    /// Only dropped file paths with a .pdf extension are opened, compared case-insensitively:
    /// "a.PDF" is accepted and "b.docx" is skipped. Each accepted path goes through OpenLocalFile.
    /// Drop data that is not a DataObject is ignored.
    /// </summary>
    private void DropFiles(MiraLor.EventToCommandArgs parameters)
    {
        if (parameters.EventArgs is DragEventArgs ea)
        {
            if (ea.Data is DataObject data)
                foreach (var path in data.GetFileDropList().OfType<string>()
                    .Where(path =>
                        Path.GetExtension(path).Equals(".pdf", System.StringComparison.InvariantCultureIgnoreCase)))
                {
                    OpenLocalFile(path);
                }
        }
    }

    public ExtraAction Feature
    {
        get => feature;
        private set => SetProperty(ref feature, value);
    }

    public bool IsVisible
    {
        get => isVisible;
        set => SetProperty(ref isVisible, value);
    }

    public ICommand DropFilesCommand { get; }

    private void Hide()
    {
        IsVisible = false;
    }

    /// <summary>
    /// The file menu is also closed only when the publisher passes true;
    /// OpenDialogRecentFilesViewModel always passes true.
    /// </summary>
    private void Close(bool closeFileMenu)
    {
        bool isCanceled = true; 
        messenger.GetEvent<OpenDialogClosedEvent>().Unsubscribe(Close);
        messenger.GetEvent<DialogHiddenEvent>().Unsubscribe(Hide);
        RaiseRequestClose(null);

        if (isCanceled && closeFileMenu)
        {
            fileMenu.Close();
        }
    }

    /// <summary>
    /// Hides the dialog through its own DialogHiddenEvent subscription while the folder's file
    /// picker is open. If no file is chosen, the dialog is shown again.
    /// </summary>
    private void OpenFileFromDirectory(string directory)
    {
        messenger.GetEvent<DialogHiddenEvent>().Publish();

        var openTypeSelector = new OpenFileSelector(MiraLor.EldaNix.Current.LastUsedDocumentStore);

        if (openTypeSelector.TryGetFileNameFromInitialDirectory(fileFilter, directory, out var filePath))
        {
            OpenLocalFile(filePath);
        }
        else
        {
            IsVisible = true;
        }
    }

    private async void OpenLocalFile(string filePath)
    {
        if (!WindowActivator.IsFileAlreadyOpened(new LocalFileKey(filePath), recoveryFilesManager, out _))
        {
            // The dialog and file menu are closed before opening. Any exception from the open is
            // shown to the user in a message.
            RaiseRequestClose(null);
            fileMenu.Close();
            try
            {
                // The cast sits inside the try, so a main window of another type surfaces as a
                // message like any other open failure. As an async void method, nothing awaits
                // this call.
                await ((PDFEditorWindow)PDFCommon.PDFApplication.MainWindow).OpenOrRecoverLocalFile(filePath, feature);
            }

            catch (System.Exception ex)
            {
                _ = GaldeTix.Show(ex.Message, MiraLor.EldaNix.ApplicationName);
            }
        }
        else
        {
            ShowFileIsOpenedMessage(filePath);
        }
    }

    private async void OpenDriveFile(DriveFile driveFile)
    {
        // The same key shape as the recent-files list: drive account plus file id account and key.
        if (!WindowActivator.IsFileAlreadyOpened(new CloudFileKey(driveFile.Account, driveFile.FileId.Account, driveFile.FileId.Key),
            recoveryFilesManager, out _))
        {
            RaiseRequestClose(null);
            fileMenu.Close();
            try
            {
                await ((PDFEditorWindow)PDFCommon.PDFApplication.MainWindow).OpenOrRecoverCloudFile(driveFile, feature);
            }
            catch (System.Exception ex)
            {
                _ = GaldeTix.Show(ex.Message, MiraLor.EldaNix.ApplicationName);
            }
        }
        else
        {
            // Cloud files are named in the message as path and name joined by " > ".
            ShowFileIsOpenedMessage(driveFile.FilePath + " > " + driveFile.Name);
        }

    }

    private void ShowFileIsOpenedMessage(string filePath)
    {
        _ = GaldeTix.Show(
                string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("FileAlredyOpenedSelectAnother"), filePath),
                MiraLor.EldaNix.ApplicationName);
    }
}
