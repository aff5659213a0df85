using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CommonServiceLocator;
using MiraLor.Commands;
using MiraLor.Cloud.DataStorage;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.ResourceManagement;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.FilesConversion;
using MiraLor.ViewModels;
using MiraLor.ViewModels.Collaboration;
using OfficeSuite.Localization;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.Windows.CommandLine;

namespace MiraLor
{
    /// <summary>
    /// The main window of a document program: it holds the program's OfficeWindowViewModel as its
    /// data context, shows and hides the file menu, and opens or recovers local, cloud and
    /// shared-link files into its document through that view model (another file, while it holds
    /// one, in another instance of the program). A program's window derives
    /// from it and supplies the file menu view. It owns the document commands (save, save as, print,
    /// protect, close document, file menu) and their shortcuts, keeps the one running task that
    /// holds the window open, asks to save a modified document before the window closes, and opens
    /// the files dropped on it.
    /// </summary>
    public class MSWindow : OfficeWindowBase
    {
        private Task runningTask;
        private string runningTaskReason;
        private bool closeConfirmed;
        private static WeakReference<UIElement> lastClickedElement = new WeakReference<UIElement>(null);
        private FrameworkElement fileMenuView;
        private FileMenuWindowViewModel fileMenuViewModel;

        /// <summary>The view model that the window's events are hooked to (its DataContext).</summary>
        protected OfficeWindowViewModel windowViewModel;

        public MSWindow()
        {
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
        }

        /// <summary>Raised after each OnApplyTemplate, once the template's parts exist.</summary>
        public event EventHandler TemplateApplied;

        /// <summary>Raised each time the file menu is shown (true) or hidden (false).</summary>
        public event EventHandler<bool> ShowHideFileMenu;

        /// <summary>The window's view model, kept as its DataContext.</summary>
        public OfficeWindowViewModel ViewModel
        {
            get { return DataContext as OfficeWindowViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// True when the window has nothing left to load once it is painted, so an embedded tab
        /// need not wait for the startup work before it shows it.
        /// </summary>
        public virtual bool IsReadyToShowWhenPainted => false;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TemplateApplied?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the file menu at the given item, or hides it.</summary>
        public void ShowFileMenu(bool show, string selectedMenu = null, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            if (show)
            {
                ShowFileMenuWindow(selectedMenu ?? GetDefaultFileMenuItem(), disableBackCommand, parameters);
            }
            else
            {
                HideFileMenuWindow();
            }

            if (fileMenuView != null)
            {
                fileMenuView.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }

            ShowHideFileMenu?.Invoke(this, show);
        }

        /// <summary>
        /// The program's window shows its file menu view here; a plain window (the spreadsheet's,
        /// presentations') shows the common file menu, made the first time.
        /// </summary>
        public virtual void ShowFileMenuWindow(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            if (fileMenuViewModel == null)
            {
                fileMenuViewModel = CreateFileMenuViewModel();
                SetFileMenuView(new FileMenuControl { DataContext = fileMenuViewModel }, fileMenuViewModel);
            }

            fileMenuViewModel.ActivateFileMenu(selectedMenu, disableBackCommand, parameters);
        }

        public virtual void HideFileMenuWindow()
        {
            fileMenuViewModel?.OnFileMenuDeactivated();
        }

        /// <summary>Builds the program's file menu view; a plain window makes its own when it first shows it.</summary>
        public virtual void CreateFileMenu()
        {
        }

        /// <summary>
        /// The common file menu (104's CommonFileMenuItemsFactory) on the services of the program's
        /// container, as the PDF programs' file menu views make theirs; a program's window may make
        /// its own form of it.
        /// </summary>
        protected virtual FileMenuWindowViewModel CreateFileMenuViewModel()
        {
            return new FileMenuWindowViewModel(FourLetterLanguageProvider.Instance.Code, CreateFileMenuAboutViewModel());
        }

        /// <summary>The file menu's About page on the services of the program's container.</summary>
        protected static FileMenuAboutViewModel CreateFileMenuAboutViewModel()
        {
            IServiceLocator locator = ServiceLocator.Current;
            return new FileMenuAboutViewModel(locator.GetInstance<AutoUpdate.IUpdateChannelStore>(),
                locator.GetInstance<Func<Controls.FileMenuWindow.Account.ViewModels.IBetaChannelViewModel>>(), locator.GetInstance<NewFeatures.WhatIsNewFeatures>(),
                new Controls.FileMenuWindow.About.OfficeSuiteLibrariesUsedProvider(), FourLetterLanguageProvider.Instance.Code, locator.GetInstance<AppMode.IApplicationModeViewModel>(),
                locator.GetInstance<AppMode.IApplicationMode>(), locator.GetInstance<INavigationAnalyticsTracker>(), locator.GetInstance<AutoUpdate.IPackageUpdateStatusProvider>(),
                new AboutFileMenuItemLabels());
        }

        /// <summary>
        /// Puts the file menu view over the window's content, hidden until ShowFileMenu shows it:
        /// the window's back button goes back from it, and its close request hides it.
        /// </summary>
        protected void SetFileMenuView(FrameworkElement view, FileMenuWindowViewModel viewModel)
        {
            fileMenuView = view;
            view.Visibility = Visibility.Collapsed;
            BackButtonCommand = viewModel.BackCommand;
            viewModel.CloseRequested += (s, e) => ShowFileMenu(false);
            PlaceFileMenuOverContent();
        }

        private void PlaceFileMenuOverContent()
        {
            UIElement content = MainContentGrid ?? Content as UIElement;
            AdornerLayer layer = content == null ? null : AdornerLayer.GetAdornerLayer(content);
            if (layer != null)
            {
                layer.Add(new FileMenuAdorner(content, fileMenuView));
                return;
            }

            // Before the window's content is loaded it has no adorner layer yet.
            void OnContentLoaded(object sender, RoutedEventArgs e)
            {
                Loaded -= OnContentLoaded;
                PlaceFileMenuOverContent();
            }
            Loaded += OnContentLoaded;
        }

        /// <summary>Holds the file menu view over the window's content, at the content's size.</summary>
        private sealed class FileMenuAdorner : Adorner
        {
            private readonly FrameworkElement view;

            public FileMenuAdorner(UIElement content, FrameworkElement view) : base(content)
            {
                this.view = view;
                AddVisualChild(view);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => view;

            protected override Size MeasureOverride(Size constraint)
            {
                view.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                view.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }

        /// <summary>The file menu item shown when the menu opens with none named.</summary>
        protected virtual string GetDefaultFileMenuItem() => null;

        public static readonly DependencyProperty BackButtonCommandProperty =
            DependencyProperty.Register(nameof(BackButtonCommand), typeof(ICommand), typeof(MSWindow));

        /// <summary>The command of the window's back button (the file menu's back).</summary>
        public ICommand BackButtonCommand
        {
            get { return (ICommand)GetValue(BackButtonCommandProperty); }
            set { SetValue(BackButtonCommandProperty, value); }
        }

        public static readonly DependencyProperty NewButtonVisiblilityProperty =
            DependencyProperty.Register(nameof(NewButtonVisiblility), typeof(Visibility), typeof(MSWindow), new PropertyMetadata(Visibility.Visible));

        /// <summary>Whether the window's New button shows (a program without new documents collapses it).</summary>
        public Visibility NewButtonVisiblility
        {
            get { return (Visibility)GetValue(NewButtonVisiblilityProperty); }
            set { SetValue(NewButtonVisiblilityProperty, value); }
        }

        /// <summary>The template's presenter of the window's document content; null when the template has none.</summary>
        public System.Windows.Controls.ContentPresenter MainContentPresenter => GetTemplateChild("PART_MainContentPresenter") as System.Windows.Controls.ContentPresenter;

        /// <summary>The Open command: the file menu's Open page.</summary>
        protected virtual void OpenExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ShowFileMenu(true, "Open");
        }

        /// <summary>
        /// Opens a file from the disk into the window's document, or recovers it when the recovery
        /// list still holds an unsaved session of it.
        /// </summary>
        public Task OpenOrRecoverLocalFile(string filePath, bool openAsImport = false)
        {
            return OpenOrRecoverLocalFile(filePath, null, openAsImport);
        }

        /// <summary>
        /// As above, for the local copy that the file synchroniser keeps of a cloud file: the
        /// document is opened with that copy's mapping. One of the window's templates opens as a new
        /// document, and a file that it converts as a new document of what the conversion returns.
        /// </summary>
        public async Task OpenOrRecoverLocalFile(string filePath, SyncedFileResponce syncedFile, bool openAsImport)
        {
            IRecoveryFilesManager recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            LocalFileKey fileKey = recoveryFilesManager.GetLocalKeyByPath(filePath) ?? new LocalFileKey(filePath);
            if (OpenInAnotherInstance(fileKey, ArgumentsBuilder.GetOpenLocalFileArguments(filePath)))
            {
                return;
            }

            if (GetUserTemplateFileExtensions().Contains(Path.GetExtension(filePath), StringComparer.OrdinalIgnoreCase))
            {
                await ViewModel.Document.OpenUserTemplateFile(filePath);
                return;
            }

            if (await OpenConvertedFile(filePath))
            {
                return;
            }

            if (recoveryFilesManager.GetState(fileKey) == FileState.Recover)
            {
                await ViewModel.RecoverLocalFile(filePath, CancellationToken.None);
            }
            else
            {
                await ViewModel.OpenFile(filePath, fileKey, syncedFile);
            }
        }

        /// <summary>
        /// Recovers a cloud file that the recovery list holds from its downloaded copy; any other
        /// cloud file is downloaded to a new local copy, with its collaboration started where the
        /// file supports it, and opened at its latest version; one that the window converts opens
        /// as a new document of what the conversion returns, as a local one does.
        /// </summary>
        public Task OpenOrRecoverCloudFile(DriveFile driveFile, IOpenFileProgress openFileProgress = null)
        {
            CloudFileKey fileKey = new CloudFileKey(driveFile.Account, driveFile.FileId.Account, driveFile.FileId.Key);
            return OpenInAnotherInstance(fileKey, ArgumentsBuilder.GetOpenCloudFileArguments(driveFile.FileId.Key, driveFile.Account, driveFile.Name, driveFile.FilePath, driveFile.FileId.Account))
                ? Task.CompletedTask : OpenOrRecoverCloudFileHere(driveFile, fileKey, openFileProgress);
        }

        private async Task OpenOrRecoverCloudFileHere(DriveFile driveFile, CloudFileKey fileKey, IOpenFileProgress openFileProgress)
        {
            IRecoveryFilesManager recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            if (recoveryFilesManager.GetState(fileKey) == FileState.Recover)
            {
                await ViewModel.RecoverDriveFileEntry(fileKey, driveFile.Name, driveFile.FilePath);
                return;
            }

            OfficeDocumentViewModel document = ViewModel.Document;
            ICloudDataManager cloudDataManager = ServiceLocator.Current.GetInstance<ICloudDataManager>();
            recoveryFilesManager.OpenOrRecover(fileKey);
            try
            {
                string localFilePath = cloudDataManager.GenerateFileName(System.IO.Path.GetExtension(driveFile.Name));
                cloudDataManager.RemoveAndAdd(fileKey, localFilePath, driveFile.Name, driveFile.FilePath);
                ICollaborationViewModel collaboration = await document.DownloadFileAndStartCollaborationIfEnabled(driveFile.FileId, localFilePath,
                    tryToReconnectToFile: true, openFileProgress ?? new HostReportedOpenFileProgress(Dispatcher), CancellationToken.None);
                if (await OpenConvertedFile(localFilePath, driveFile.Name))
                {
                    await collaboration.Stop(document);
                    recoveryFilesManager.Remove(fileKey);
                    return;
                }

                await document.OpenDriveFileLatestVersion(new FileEntry(fileKey, driveFile.Name, driveFile.FilePath), collaboration, localFilePath);
            }
            catch
            {
                recoveryFilesManager.Remove(fileKey);
                throw;
            }
        }

        /// <summary>Opens (downloading it) or recovers the file that a shared link names.</summary>
        public async Task OpenOrRecoverSharedLink(SharedFile sharedFile)
        {
            SharedLinkKey fileKey = new SharedLinkKey(sharedFile.Account, sharedFile.Key, sharedFile.OwnerName, sharedFile.Access);
            IRecoveryFilesManager recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            if (OpenInAnotherInstance(fileKey, ArgumentsBuilder.GetOpenSharedLinkArguments(sharedFile.Account, sharedFile.Key, sharedFile.FileName)))
            {
                return;
            }

            if (recoveryFilesManager.GetState(fileKey) == FileState.Recover)
            {
                await ViewModel.RecoverSharedLink(fileKey, sharedFile.FileName, null);
            }
            else
            {
                await ViewModel.Document.OpenSharedLink(fileKey, sharedFile.FileName, new HostReportedOpenFileProgress(Dispatcher), CancellationToken.None);
            }
        }

        #region Document commands and their shortcuts

        /// <summary>The extensions (with their dot) of the files that a drop on the window opens.</summary>
        protected virtual string[] DragDropFileOpenExtensions => new string[0];

        /// <summary>The extensions of the Apple iWork files that the window converts when they are dropped.</summary>
        protected virtual string[] AppleiWorkFileExtensions => new string[0];

        /// <summary>True while the window's running task (a save, a conversion, …) has not ended.</summary>
        protected virtual bool HasRunningTask => runningTask != null && !runningTask.IsCompleted;

        /// <summary>True when the window shows a document with a file (whose information the file menu's Info page shows).</summary>
        public virtual bool IsDocumentInfoAccessible => ViewModel?.Document?.HasCurrentFile == true;

        /// <summary>The program's own shortcuts, added before the window's common ones.</summary>
        protected virtual InputBindingCollection GetModuleInputBindings => null;

        /// <summary>The shortcuts that the ribbon's tooltips name.</summary>
        protected virtual InputBindingCollection GetTooltipInputBindings => new InputBindingCollection
        {
            new KeyBinding(ApplicationCommands.Save, Key.S, ModifierKeys.Control),
            new KeyBinding(ApplicationCommands.SaveAs, Key.F12, ModifierKeys.None),
        };

        /// <summary>
        /// The other common shortcuts; the print gesture stands second to last (a window without
        /// printing removes it there).
        /// </summary>
        protected virtual InputBindingCollection GetNoTooltipInputBindings => new InputBindingCollection
        {
            new KeyBinding(ApplicationCommands.Save, Key.F12, ModifierKeys.Shift),
            new KeyBinding(ApplicationCommands.Print, Key.P, ModifierKeys.Control),
            new KeyBinding(OfficeCommandsBase.CloseDocument, Key.F4, ModifierKeys.Control),
        };

        /// <summary>
        /// True when the window's file menu has the New page (the common file menu's); a window whose own menu has
        /// none says so here.
        /// </summary>
        protected virtual bool HasNewFileMenuPage => true;

        /// <summary>A window that supports no file recovery (nothing to recover) says so here.</summary>
        protected virtual bool SupportFileRecovery => true;

        protected virtual bool CanSaveExecute()
        {
            return ViewModel?.Document?.CanExecuteSave() == true && !HasRunningTask && !ViewModel.IsBusy;
        }

        protected virtual bool CanSaveAsExecute()
        {
            return ViewModel?.Document?.CanExecuteSaveAs() == true && !HasRunningTask && !ViewModel.IsBusy;
        }

        protected virtual bool CanExecutePrint()
        {
            return ViewModel?.Document?.HasCurrentFile == true && !HasRunningTask;
        }

        protected virtual bool CanExecuteProtectDocument()
        {
            return ViewModel?.Document != null && !HasRunningTask && !ViewModel.Document.IsReadOnly;
        }

        /// <summary>
        /// Ctrl+P and the file menu show the print page (its print settings and preview); the page's Print, past its
        /// locked-feature check, hands the page back with the command and the page prints.
        /// </summary>
        protected virtual void FileMenuPrintExecuted(object sender, EventArgs args)
        {
            if ((args as ExecutedRoutedEventArgs)?.Parameter is FileMenuPrintViewModelBase printPage)
            {
                SetRunningTask(printPage.PrintTheDocument() ?? Task.CompletedTask, "MSWindow.Print");
            }
            else
            {
                ShowFileMenu(true, "Print");
            }
        }

        /// <summary>
        /// Asks for the password (typed twice) that protects the document; true when the document
        /// is protected with it.
        /// </summary>
        protected virtual bool ProtectDocumentExecuted()
        {
            PasswordBetaDialog passwordDialog = new PasswordBetaDialog(true)
            {
                Owner = this,
                Title = LocalizersRegistry.Localize("ProtectDocumentDialog_Title"),
                PasswordLabel = LocalizersRegistry.Localize("EnterPassword"),
            };
            if (passwordDialog.ShowDialog() != true)
            {
                return false;
            }

            ViewModel.Document.ProtectDocument(passwordDialog.UserPassword);
            return true;
        }

        /// <summary>
        /// Asks for the document's password with the given label and removes the protection with
        /// it; a wrong password is told. False when the document has no protection, the dialog is
        /// cancelled or the password is wrong.
        /// </summary>
        public bool TryRemoveDocumentProtectionWithDialog(string passwordLabel)
        {
            OfficeDocumentViewModel document = ViewModel?.Document;
            if (document == null || !document.HasProtection)
            {
                return false;
            }

            PasswordBetaDialog passwordDialog = new PasswordBetaDialog(false)
            {
                Owner = this,
                Title = LocalizersRegistry.Localize("RemoveProtectionDialog_Title"),
                PasswordLabel = passwordLabel,
            };
            if (passwordDialog.ShowDialog() != true)
            {
                return false;
            }

            if (document.RemoveProtection(passwordDialog.UserPassword))
            {
                return true;
            }

            GaldeTix.Show(LocalizersRegistry.Localize("RemoveProtectionDialog_WrongPassword"), LocalizersRegistry.Localize("RemoveProtectionDialog_Title"),
                GaldeTixButton.OK, GaldeTixImage.Warning);
            return false;
        }

        /// <summary>Tells the file menu item that started a command (its parameter) whether it succeeded.</summary>
        protected static void CloseFileMenuCallback(object parameter, bool succeeded)
        {
            (parameter as CallbackWithResultCommand)?.Execute(succeeded);
        }

        /// <summary>
        /// The number of clicks of a multi-click on the element: a click on another element than
        /// the last one starts counting again.
        /// </summary>
        public static int GetClickCountForElement(UIElement element, MouseButtonEventArgs e)
        {
            int count = lastClickedElement.TryGetTarget(out UIElement last) && ReferenceEquals(last, element) ? e.ClickCount : 1;
            lastClickedElement.SetTarget(element);
            return count;
        }

        /// <summary>
        /// The window's own bindings come after those that the program's window added in its
        /// constructor, so the program's handler of a command runs first.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, (s, a) => SaveExecuted(), (s, a) => a.CanExecute = CanSaveExecute()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, (s, a) => ShowFileMenu(true, "SaveAs"), (s, a) => a.CanExecute = CanSaveAsExecute()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, (s, a) => FileMenuPrintExecuted(s, a), (s, a) => a.CanExecute = CanExecutePrint()));
            CommandBindings.Add(new PremiumFeatureCommandBinding(OfficeCommandsBase.ProtectDocument, "Protect Document", (s, a) => CloseFileMenuCallback(a.Parameter, ProtectDocumentExecuted()),
                (s, a) => a.CanExecute = CanExecuteProtectDocument()));
            CommandBindings.Add(new CommandBinding(OfficeCommandsBase.CloseDocument, (s, a) => SetRunningTask(CloseDocumentAsync(), "MSWindow.CloseDocument"),
                (s, a) => a.CanExecute = ViewModel?.HasDocument == true && !HasRunningTask));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, OpenExecuted));
            // Ctrl+N, New: the file menu's New page, where the window binds no New of its own.
            if (HasNewFileMenuPage && !CommandBindings.Cast<CommandBinding>().Any(binding => binding.Command == ApplicationCommands.New))
            {
                CommandBindings.Add(new CommandBinding(ApplicationCommands.New, (s, a) => ShowFileMenu(true, FileMenuItemId.New), (s, a) => a.CanExecute = !HasRunningTask));
            }
            CommandBindings.Add(new CommandBinding(OfficeCommandsBase.FileMenu, (s, a) => ShowFileMenu(true)));
            CommandBindings.Add(new CommandBinding(OfficeCommandsBase.OpenFileMenuSection, (s, a) => ShowFileMenu(true, a.Parameter as string)));

            foreach (InputBindingCollection bindings in new[] { GetModuleInputBindings, GetTooltipInputBindings, GetNoTooltipInputBindings })
            {
                if (bindings != null)
                {
                    InputBindings.AddRange(bindings.Cast<InputBinding>().ToList());
                }
            }
        }

        private void SaveExecuted()
        {
            SetRunningTask(Save(), "MSWindow.Save", "SaveFailedError", ViewModel.Document.CurrentFile?.FileName);
        }

        /// <summary>Saves the document where it belongs (its file, the drive, or a new name).</summary>
        protected Task Save()
        {
            return ViewModel.Save();
        }

        /// <summary>True when a save must ask for a new name (a new document, a format the window can't write, …).</summary>
        public virtual bool ShouldSaveAs()
        {
            return ViewModel.ShouldSaveAs();
        }

        /// <summary>Saves the document under a new local name (the file type by its extension).</summary>
        public Task SaveAsLocalFile(string filePath, string fileType, string selectedSaveExtension)
        {
            Task saveTask = ViewModel.SaveAsLocalFile(filePath, fileType, selectedSaveExtension);
            SetRunningTask(saveTask, "MSWindow.SaveAs", "SaveAsFailedError", filePath);
            return saveTask;
        }

        /// <summary>Saves the document's changes before it is opened again (for collaboration, say).</summary>
        public async Task SaveDocumentBeforeReopen()
        {
            if (ViewModel?.Document?.NeedsSave == true)
            {
                await Save();
            }
        }

        /// <summary>
        /// Uploads the document (a local or new one) to the root of the signed-in user's drive and
        /// opens that drive file again, so that its collaboration (and auto-save) starts; the steps
        /// are reported to progress.
        /// </summary>
        public async Task SaveDocumentAndReopenWithCollaboration(CancellationToken cancellationToken, IProgress<string> progress)
        {
            OfficeDocumentViewModel document = ViewModel.Document;
            string fileName = document.CurrentFile.FileName;
            string account = ServiceLocator.Current.GetInstance<QuareFen.BrivoVia.IBrivoViaService>().User.Account;

            progress?.Report(SharedStrings.CloudFileUploading);
            string fileKey = await ViewModel.SaveInDriveRoot(account, document.LocalFilePath, fileName, document.RealContentType, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            progress?.Report(SharedStrings.OpeningDocument);
            DriveFile driveFile = new DriveFile(account, account, fileKey, fileName, document.CurrentFile.FilePath);
            await OpenOrRecoverCloudFileHere(driveFile, new CloudFileKey(account, account, fileKey), null);
        }

        /// <summary>
        /// Closes the window's document once a changed one is saved or left (SaveDocumentBeforeClose; Cancel keeps
        /// it open); the window stays, empty.
        /// </summary>
        public async Task CloseDocumentAsync()
        {
            await SaveDocumentBeforeClose();
            await (ViewModel?.Document?.CloseAsync() ?? Task.CompletedTask);
        }

        #endregion

        #region Running task

        /// <summary>
        /// Makes the task the window's running task: the window does not close while it runs (the
        /// reason is logged), and when it fails its error is shown with the message of the given
        /// id (a cancel is quiet). The returned task ends with it and never fails.
        /// </summary>
        public async Task SetRunningTask(Task task, string disableWindowCloseReason, string messageId = null, string messageParam = null)
        {
            runningTask = task;
            runningTaskReason = disableWindowCloseReason;
            CommandManager.InvalidateRequerySuggested();
            try
            {
                await task;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.WriteError(nameof(MSWindow), "{0} failed: {1}", disableWindowCloseReason, ex);
                ShowErrorForException(this, ex, messageId, messageParam);
            }
            finally
            {
                if (runningTask == task)
                {
                    ClearRunningTask();
                }
            }
        }

        public void ClearRunningTask()
        {
            runningTask = null;
            runningTaskReason = null;
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region Closing

        /// <summary>False while the document may not be closed (an edit that must end first).</summary>
        protected virtual bool CanClose()
        {
            return true;
        }

        protected virtual void LogCanCloseDisabledReason()
        {
        }

        /// <summary>Runs once the window is sure to close, before it is closed.</summary>
        protected virtual void OnBeforeClosing()
        {
        }

        /// <summary>
        /// Asks whether to save a document that needs it: Yes saves it (a failed save throws), No
        /// leaves it, Cancel throws OperationCanceledException.
        /// </summary>
        protected virtual async Task SaveDocumentBeforeClose()
        {
            OfficeDocumentViewModel document = ViewModel?.Document;
            if (document == null || !document.NeedsSave)
            {
                return;
            }

            Activate();
            string text = $"{LocalizersRegistry.Localize("SaveChangesText")} {document.CurrentFile?.FileName}?";
            switch (GaldeTix.Show(text, EldaNix.ApplicationName, GaldeTixButton.YesNoCancel, GaldeTixImage.Exclamation, "dialogSaveCancel"))
            {
                case GaldeTixResult.Yes:
                    await Save();
                    break;
                case GaldeTixResult.No:
                    break;
                default:
                    throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// The window does not close while a task runs or while the document cannot close; else
        /// it asks to save the document first and closes when that ends (not when it is cancelled
        /// or fails).
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }

            if (closeConfirmed)
            {
                OnBeforeClosing();
                return;
            }

            e.Cancel = true;
            if (HasRunningTask)
            {
                Log.WriteRelease(nameof(MSWindow), "Close refused while running: {0}", runningTaskReason);
                return;
            }

            if (!CanClose())
            {
                LogCanCloseDisabledReason();
                return;
            }

            try
            {
                await SaveDocumentBeforeClose();
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception ex)
            {
                ShowErrorForException(this, ex, "SaveFailedError", ViewModel?.Document?.CurrentFile?.FileName);
                return;
            }

            // A window can't be closed again from its own Closing event: the close is posted.
            closeConfirmed = true;
            Dispatcher.BeginInvoke(new Action(Close));
        }

        #endregion

        #region Opening

        /// <summary>
        /// A window with a document opens another file in another instance; one whose document is still empty (the
        /// start's untouched blank document, a closed one, or a failed open) opens it itself.
        /// </summary>
        public bool ShouldRunAnotherInstance()
        {
            return ViewModel?.HasDocument == true && ViewModel.Document.HasCurrentFile && !(ViewModel.Document.IsEmpty && !ViewModel.Document.IsModified);
        }

        /// <summary>
        /// Where the window holds a file, another file opens in another instance of the program with these
        /// arguments (InstanceRunner), as a recovered shared link does, and true is returned; the window's own
        /// file opens here again (a reopen).
        /// </summary>
        private bool OpenInAnotherInstance(FileKey fileKey, string arguments)
        {
            if (!ShouldRunAnotherInstance() || fileKey.Equals(ViewModel.Document.CurrentFileKey))
            {
                return false;
            }

            InstanceRunner.Runner.OpenInSameModule(arguments);
            return true;
        }

        /// <summary>The extensions of the window's own templates (a template opens as a new document).</summary>
        protected virtual string[] GetUserTemplateFileExtensions()
        {
            return new string[0];
        }

        /// <summary>The format that a dropped PDF is converted to, where the window converts PDF files.</summary>
        protected virtual PDFExportFormat? GetConvertFromPDFFormat()
        {
            return null;
        }

        protected virtual bool ShouldConvertPdf()
        {
            return false;
        }

        /// <summary>
        /// A PDF (where the window converts PDF files) or an Apple iWork file goes to the registered converter, which
        /// asks the user and the feature's lock (a refusal ends in OperationCanceledException: nothing opens, and no caller
        /// takes it for a failure, so the command line's open keeps the window); the converted file opens as a new document
        /// named after the source (a drive file's local copy: after the drive file's name). False for any other file.
        /// </summary>
        private async Task<bool> OpenConvertedFile(string filePath, string fileName = null)
        {
            fileName ??= filePath;
            if (string.Equals(Path.GetExtension(filePath), ".pdf", StringComparison.OrdinalIgnoreCase) && !(ShouldConvertPdf() && GetConvertFromPDFFormat() != null))
            {
                return false;
            }

            IOpenFileConverter converter = ServiceLocator.Current.GetInstance<IOpenFileConverter>();
            if (!converter.NeedsConversion(filePath))
            {
                return false;
            }

            try
            {
                if (converter.ConfirmConvertAndOpen(Path.GetFileName(filePath)))
                {
                    string convertedFilePath = await converter.ConvertAsync(filePath);
                    await OpenTemplateFileInSameInstance(convertedFilePath, new NewFileNameFormatter(fileName, Path.GetExtension(convertedFilePath)));
                }
            }
            catch (OperationCanceledException)
            {
            }

            return true;
        }

        /// <summary>Asks to make the program the default one for the opened file's type; a program that asks overrides it.</summary>
        protected virtual void OnVerifyFileAssociations()
        {
        }

        protected virtual void TrackOpenFile(string triggeredBy, string location)
        {
            ServiceLocator.Current.GetInstance<IGA4Analytics>().TrackOpenFile(triggeredBy, ViewModel?.Document?.RealContentType, location, null);
        }

        /// <summary>Recovers the unsaved new document of that name from its recovery copy.</summary>
        public Task RecoverNewFile(string fileName)
        {
            return ViewModel.RecoverNewFile(fileName);
        }

        /// <summary>
        /// Opens a copy of the file as a new document, named by tempFileName where one is given; a window that
        /// holds a file opens it in another instance.
        /// </summary>
        public Task OpenTemporaryFile(string filePath, string tempFileName)
        {
            if (ShouldRunAnotherInstance())
            {
                InstanceRunner.Runner.OpenTemporaryFile(filePath, tempFileName);
                return Task.CompletedTask;
            }

            return OpenTemplateFileInSameInstance(filePath,
                string.IsNullOrEmpty(tempFileName) ? null : new NewFileNameFormatter(tempFileName, Path.GetExtension(tempFileName)));
        }

        protected Task OpenTemplateFileInSameInstance(string filePath, IFileNameFormatter fileNameFormatter = null)
        {
            return ViewModel.Document.OpenTemporaryFile(filePath, fileNameFormatter);
        }

        protected override void AddDragDropHandlers()
        {
            SetupDragDrop();
        }

        /// <summary>Opens the files dropped on the window; a window that takes none overrides it.</summary>
        protected virtual void SetupDragDrop()
        {
            AllowDrop = true;
            PreviewDragOver += OnFileDragOver;
            Drop += OnFileDrop;
        }

        private string GetDroppedFile(IDataObject data)
        {
            string[] files = data.GetDataPresent(DataFormats.FileDrop) ? data.GetData(DataFormats.FileDrop) as string[] : null;
            string file = files?.FirstOrDefault();
            if (file == null)
            {
                return null;
            }

            string extension = Path.GetExtension(file);
            bool supported = DragDropFileOpenExtensions.Concat(AppleiWorkFileExtensions)
                .Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
            return supported ? file : null;
        }

        private void OnFileDragOver(object sender, DragEventArgs e)
        {
            e.Effects = GetDroppedFile(e.Data) != null && !HasRunningTask ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>A dropped file of the window's types opens here (or is recovered) and is tracked.</summary>
        private void OnFileDrop(object sender, DragEventArgs e)
        {
            string file = GetDroppedFile(e.Data);
            if (file == null || HasRunningTask)
            {
                return;
            }

            e.Handled = true;
            SetRunningTask(OpenDroppedFile(file), "MSWindow.Drop", "OpenFailedError", Path.GetFileName(file));
        }

        private async Task OpenDroppedFile(string file)
        {
            await OpenOrRecoverLocalFile(file);
            TrackOpenFile("drag_drop", "local");
        }

        #endregion

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (windowViewModel != null)
            {
                windowViewModel.RequestShowBackStage -= OnRequestShowBackStage;
                windowViewModel.RequestCloseBackStage -= OnRequestCloseBackStage;
                windowViewModel.DocumentOpened -= OnDocumentOpened;
            }

            windowViewModel = e.NewValue as OfficeWindowViewModel;
            if (windowViewModel != null)
            {
                windowViewModel.RequestShowBackStage += OnRequestShowBackStage;
                windowViewModel.RequestCloseBackStage += OnRequestCloseBackStage;
                windowViewModel.DocumentOpened += OnDocumentOpened;
            }
        }

        private void OnRequestShowBackStage(string fileMenuItemId) => ShowFileMenu(true, fileMenuItemId);

        private void OnRequestCloseBackStage() => ShowFileMenu(false);

        private void OnDocumentOpened(object sender, QuareFen.Wpf.DocumentOpenedEventArgs e)
        {
            if (ViewModel?.Document?.LocalFilePath != null)
            {
                OnVerifyFileAssociations();
            }
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            if (ViewModel != null)
            {
                try
                {
                    await ViewModel.OnWindowLoaded();
                }
                catch (Exception ex)
                {
                    Log.WriteError(nameof(MSWindow), "Window load work failed: {0}", ex);
                }
            }
        }

        /// <summary>Shows the error of a failed file task over the window, with its message.</summary>
        public static void ShowErrorForException(Window owner, Exception exception, string messageId = null, string param = null)
        {
            string message = messageId == null
                ? exception.Message
                : string.Format(SharedStrings.ResourceManager.GetString(messageId) ?? messageId, param);
            ShowErrorMessage(message, owner);
        }

        public static void ShowErrorMessage(string message, Window owner = null)
        {
            if (owner != null)
            {
                MessageBox.Show(owner, message, EldaNix.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                MessageBox.Show(message, EldaNix.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
