/*
 * Shows the recent-folders list on the Save As page and saves the current document into a picked
 * folder. Activate loads Folders from recent-folder storage, and SaveCommand runs Save with the
 * clicked RecentFolderViewModel. A valid pick opens the file selector at that folder, closes the
 * file menu, saves through the main window and reports the outcome to analytics. A folder that has
 * vanished is removed and the list reloaded.
 */
using QuareFen.RecentFiles.JsonSerialization;
using Prism.Mvvm;
using MiraLor.Controls.FileMenuWindow.SaveAs.Views;
using MiraLor.FileDialogs;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using QuareFen.Localization.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    public class SaveInRecentFoldersViewModel : BindableBase
    {
        protected readonly FileDialogStore lastUsedFileStore;
        protected readonly IRecentFoldersStorage recentFoldersStorage;

        private readonly DelegateCommand saveCommand;
        private readonly IFileMenu fileMenu;
        private readonly IGA4Analytics analytics;

        /// <summary>
        /// Only Activate sets this, so Folders is null until the first call.
        /// </summary>
        private IEnumerable<RecentFolderViewModel> folders;

        public SaveInRecentFoldersViewModel(
            FileDialogStore lastUsedFileStore,
            IFileMenu fileMenu,
            IGA4Analytics analytics,
            IRecentFoldersStorage recentFoldersStorage)
        {
            saveCommand = new DelegateCommand(Save);
            this.lastUsedFileStore = lastUsedFileStore;
            this.fileMenu = fileMenu;
            this.analytics = analytics;
            this.recentFoldersStorage = recentFoldersStorage;
        }
        public IEnumerable<RecentFolderViewModel> Folders { get => folders; private set => SetProperty(ref folders, value); }

        public ICommand SaveCommand => saveCommand;

        public void Activate()
        {
            Folders = GetRecentFolders();
        }

        /// <summary>
        /// The method is async void, so exceptions from SaveAsLocalFile are caught here and sent to
        /// analytics with their message. They do not escape to the command. A cancelled selector
        /// saves nothing and tracks nothing.
        /// </summary>
        protected virtual async void Save(object obj)
        {
            if (obj is RecentFolderViewModel folder)
            {
                if (Directory.Exists(folder.Path))
                {
                    SaveAsFileSelector saveAsSelector = new SaveAsFileSelector(lastUsedFileStore);
                    if (saveAsSelector.TryGetFileName(
                        folder.Path,
                        string.Empty,
                        out string filePath,
                        out string fileName,
                        out string fileTypeExtension))
                    {
                        // The null-conditional covers the dialog subclass, which passes a null
                        // file menu.
                        fileMenu?.Close();

                        MSWindow window = (MSWindow)EldaNix.Current.MainWindow;
                        // The template name is read before the save so both tracking calls report
                        // the same value. It stays null if the DataContext is another type.
                        string originalTemplateFileName = null;
                        try
                        {
                            if (window.DataContext is OfficeWindowViewModel officeWindowViewModel)
                            {
                                originalTemplateFileName = officeWindowViewModel.GetOriginalTemplateFileNameOrDefault();
                            }
                            await window.SaveAsLocalFile(
                                filePath,
                                fileName,
                                fileTypeExtension);

                            TrackSaveAs(originalTemplateFileName, null);
                        }
                        catch (Exception ex)
                        {
                            TrackSaveAs(originalTemplateFileName, ex.Message);
                        }
                    }

                    return;
                }

                GaldeTix.Show(
                    SharedStrings.RecentFolderIsMissingMessage,
                    SharedStrings.RecentFolderIsMissingTitle,
                    GaldeTixButton.OK,
                    GaldeTixImage.Information);

                recentFoldersStorage.RemoveFolder(folder.Path);

                Activate();
            }
        }

        private IEnumerable<RecentFolderViewModel> GetRecentFolders()
        {
            LocalFoldersHolder localFoldersHolder = recentFoldersStorage.GetFolders();

            // An empty history is seeded with the user's Documents folder and then re-read, so a
            // first run lists Documents.
            if (!localFoldersHolder.RecentFolders.Any())
            {
                string documentsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                recentFoldersStorage.AddOrUpdateRecentFolder(documentsFolderPath);
                localFoldersHolder = recentFoldersStorage.GetFolders();
            }

            // Select is deferred, so each enumeration of Folders builds fresh
            // RecentFolderViewModel objects. Dates are converted from stored UTC to local time.
            // Name is the last path segment; for example, C:\Work\Projects gives Projects.
            return localFoldersHolder.RecentFolders.Select(f => new RecentFolderViewModel
            {
                Date = f.AccessDateUtc.ToLocalTime(),
                Path = f.Path,
                Name = Path.GetFileName(f.Path)
            });
        }

        /// <summary>
        /// The "file_menu" label marks the entry point. The error is null on success and the
        /// exception message on failure.
        /// </summary>
        protected virtual void TrackSaveAs(string templateId, string error = null) => analytics.TrackSaveAsFile("file_menu", templateId, error);
    }
}
