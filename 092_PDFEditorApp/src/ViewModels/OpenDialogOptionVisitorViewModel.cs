/*
 * Adapts the file menu's open page for use inside the open dialog. The constructor passes
 * everything except the messenger on to the base class. Two parts of the base behaviour are
 * overridden. First, the selected option is refreshed on a user-info change only when the cloud
 * drive option is selected and the file menu is on Open or Home. Second, cloud file lists come
 * from a PDFExtra-specific factory built from the base class's stored menu, filter, URL builder,
 * dialog service and integration.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
using MiraLor.DialogServices;
using MiraLor.EventArguments;
using MiraLor.FileDialogs;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using QuareFen.Presentation.RecentFiles;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.Settings;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.PubSubEvents;
using Prism.Events;
using System;
using System.Windows;

namespace PDFEditorApp.ViewModels
{
    public class OpenDialogOptionVisitorViewModel : FileMenuOpenViewModel
    {

        public OpenDialogOptionVisitorViewModel(
            IFileMenu fileMenu,
            RecentFilesViewModel recentFilesViewModel,
            IEventAggregator messenger,
            IOfficeSuiteUrlBuilder urlBuilder,
            FileDialogStore lastUsedFileStore,
            IRecoveryFilesManager recoveryFilesManager,
            Action<DriveFile> openDriveFile,
            Action<string> openLocalFile,
            Action<string> openFileFromDirectory,
            ISharedSettingsRepository sharedSettingsRepository,
            string fileFilter, ITelreZoIntegration telreZoIntegration) : base(
            fileMenu,
            recentFilesViewModel,
            urlBuilder,
            lastUsedFileStore,
            recoveryFilesManager,
            openDriveFile,
            openLocalFile,
            openFileFromDirectory,
            sharedSettingsRepository,
            fileFilter, telreZoIntegration)
        {
        }

        /// <summary>
        /// Returns false when no menu item is selected; the null check comes before any Id access.
        /// Ids are compared with the enum names as strings.
        /// </summary>
        protected override bool ShouldUpdateSelectedViewModel(UserInfoArgs e)
        {
            return SelectedItem is OfficeSuiteDriveOptionViewModel &&
                (_fileMenu.SelectedMenuItem != null) &&
                (_fileMenu.SelectedMenuItem.Id == FileMenuItemId.Open.ToString() || _fileMenu.SelectedMenuItem.Id == FileMenuItemId.Home.ToString());
        }

        /// <summary>
        /// The passed-in recovery manager and open callback go to the factory, which opens cloud
        /// files through the delegate that OpenDialogViewModel supplies.
        /// </summary>
        protected override IOpenFilesViewModelsFactory CreateCloudFilesFactory(IRecoveryFilesManager recoveryFilesManager, Action<DriveFile> openDriveFile)
        {
            // Uses the shared BrivoVia instance rather than an injected service.
            return new PDFExtraCloudFilesViewModelsFactory(_fileMenu, _fileFilter, _urlBuilder,
            _dialogService,
            BrivoVia.Instance,
            recoveryFilesManager,
            openDriveFile, _telreZoIntegration);
        }
    }
}
