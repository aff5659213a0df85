/*
 * Implements the import wizard page where the user picks a calendar folder, or names a new
 * subfolder, for an iCalendar file, and runs the import when the wizard moves to the next page.
 * OnTransitioningToNextPageAsync reads the whole file, parses it with the calendar loader, and may
 * ask about events without a UID. It then runs ImportAsync on a background task behind the
 * progress dialog. Read and parse errors, and import exceptions or a false result, end in the
 * error dialog rather than a thrown exception. ImportInNewFolder stores the chosen subfolder name
 * and executes NextCommand, and the name is cleared after every transition attempt.
 */
using Ical.Net;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.App.ImportWizard.Interfaces;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Threading;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Colors;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Localization.Resources;
using Prism.Commands;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages
{
    public class SelectCalendarPage : ImportWizardPageViewModel, IDisposable
    {
        private readonly IApplication application;
        private readonly ICalendarLoader calendarLoader;
        private readonly IImportWizardAnalyticsService analyticsService;

        /// <summary>
        /// Defaults to allowing duplicates, so the missing-UID warning only appears after the user
        /// picks another option.
        /// </summary>
        private ImportOptions selectedImportOptions = ImportOptions.AllowDuplicates;
        private ITreeViewDataSource dataSource;
        private CalendarAccountItemViewModel selectedCalendarFolder;
        /// <summary>
        /// When non-empty, the import creates a subfolder with this name under
        /// SelectedCalendarFolder instead of using that folder directly.
        /// </summary>
        private string importToNewFolderName;
        /// <summary>
        /// Set by the first Dispose(bool) call; later calls do nothing.
        /// </summary>
        private bool disposedValue;

        public InteractionRequest<FolderNameChooserViewModel> FolderNameChooserInteraction { get; } = new();

        public ShowProgressInteractionRequest ShowProgressInteractionRequest { get; } = new();

        public InteractionRequest<Notification, MessageBoxResult> ImportErrorInteraction { get; } = new();

        public InteractionRequest<Notification, MessageBoxResult> ImportDuplicatesWarningInteraction { get; } = new();

        public SelectCalendarPage(IWizardPageRouter<ImportWizardPage> router, ImportWizardContext context, ILogger logger, IExceptionHelper exceptionHelper,
            IApplication application, ILocalizationService localization, IDispatcher dispatcher, 
            Func<AccountType, ITreeViewDataSource> treeViewDataSourceFactory, ICalendarLoader calendarLoader, 
            IImportWizardAnalyticsService analyticsService) :
            base(router, context, logger, localization, dispatcher)
        {
            // The tree is built from the factory for calendar accounts only.
            this.DataSource = treeViewDataSourceFactory(AccountType.Calendar);
            this.DataSource.IsObserverEnabled = false;
            this.application = application;
            this.calendarLoader = calendarLoader;
            this.analyticsService = analyticsService;

            // The async handler is started and not awaited, with the logger passed to Forget;
            // ImportInNewFolderCanExecute decides when the button is enabled.
            ImportInNewFolderCommand = new DelegateCommand(() => ImportInNewFolder().Forget(logger), ImportInNewFolderCanExecute);
        }

        public ImportOptions SelectedImportOptions
        {
            get => selectedImportOptions;
            set
            {
                SetProperty(ref selectedImportOptions, value);
            }
        }

        public ITreeViewDataSource DataSource
        {
            get => dataSource;
            set
            {
                SetProperty(ref dataSource, value);
            }
        }

        public CalendarAccountItemViewModel SelectedCalendarFolder
        {
            get => selectedCalendarFolder;
            set
            {
                // A new selection changes whether both Next and import-into-new-folder can run, so
                // both commands are re-queried.
                if (SetProperty(ref selectedCalendarFolder, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                    ImportInNewFolderCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public DelegateCommand ImportInNewFolderCommand { get; }

        public string ImportToNewFolderName
        {
            get => importToNewFolderName;
            set
            {
                // NextCommandCanExecute treats a pending folder name as enough to proceed, so a
                // change here re-queries Next.
                if (SetProperty(ref importToNewFolderName, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        protected override async Task<bool> OnTransitioningToNextPageAsync(ImportWizardContext context)
        {
            try
            {
                // If the selected item's account cannot be resolved, nothing is imported and the
                // method still returns true.
                if (application.GetAccount<ICalendarAccount>(SelectedCalendarFolder.Account.Account) is not null)
                {
                    var contents = string.Empty;
                    // The file is read fully into a string before parsing; a missing or unreadable
                    // file throws into the outer catch.
                    using (FileStream fs = File.OpenRead(context.SelectedFileName))
                    using (var reader = new StreamReader(fs))
                    {
                        contents = reader.ReadToEnd();
                    }

                    var calendar = calendarLoader.LoadCalendar(contents);

                    var shouldAttemptToImport = true;
                    // Counts as true when any event has a null or empty Uid, for example one event
                    // with Uid "" among ten; a null calendar or event list gives false.
                    var hasDuplicates = calendar?.Events?.Any(c => string.IsNullOrEmpty(c.Uid)) ?? false;
                    // Answering anything but Yes skips the import, yet the page still advances.
                    if (hasDuplicates && SelectedImportOptions != ImportOptions.AllowDuplicates)
                    {
                        var notification = new Notification(OfficeStrings.OSM_ImportWizard_ImportDuplicatesWarningDialogTitle,
                            OfficeStrings.OSM_ImportWizard_ImportEventsDuplicatesWarningMessage);
                        shouldAttemptToImport = await ImportDuplicatesWarningInteraction.RaiseAsync(notification) == MessageBoxResult.Yes;
                    }

                    if (shouldAttemptToImport)
                    {
                        var account = SelectedCalendarFolder.Account.Account;
                        ulong? folderId = null;
                        // A null folderId tells ImportAsync to create the new folder first;
                        // otherwise the selected folder's Id is the target.
                        if (string.IsNullOrEmpty(ImportToNewFolderName))
                        {
                            folderId = SelectedCalendarFolder.Id;
                        }

                        // The progress dialog invokes the delegate with its observer, and the
                        // returned task completes with ImportAsync's result.
                        var importTask = ShowProgressInteractionRequest.RaiseAsync(
                            (progressReportObserver, progressReportCancellationToken) => ImportAsync(calendar, account, folderId, ImportToNewFolderName, context, progressReportObserver));

                        var importSuccessful = false;
                        try
                        {
                            // Errors from the import are logged here and count as a failed import.
                            importSuccessful = await importTask;
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex);
                        }

                        // A false result and an exception from the import both lead to the same
                        // error dialog.
                        if (!importSuccessful)
                        {
                            var notification = new Notification(OfficeStrings.OSM_ImportWizard_ImportErrorDialogTitle,
                                string.Format(OfficeStrings.OSM_ImportWizard_ImportErrorDialogMessage, context.SelectedFileName));
                            await ImportErrorInteraction.RaiseAsync(notification);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers failures before the import starts, such as reading the file, loading the
                // calendar or the duplicates prompt.
                logger.LogError(ex);
                var notification = new Notification(OfficeStrings.OSM_ImportWizard_ImportErrorDialogTitle,
                    string.Format(OfficeStrings.OSM_ImportWizard_ImportErrorDialogMessage, context.SelectedFileName));
                await ImportErrorInteraction.RaiseAsync(notification);
            }
            finally
            {
                // Runs only after the import task has been awaited, so ImportAsync still sees the
                // name when it creates the folder; clearing it also re-queries Next.
                ImportToNewFolderName = null;
            }

            return true;
        }

        private bool ImportInNewFolderCanExecute()
        {
            // Enabled only when the selected item can hold children and its account allows folder
            // changes; a null selection gives false.
            return SelectedCalendarFolder?.CanHaveChildren ?? false ? SelectedCalendarFolder?.CalendarAccount.CanManipulateFolders ?? false : false;
        }

        private async Task ImportInNewFolder()
        {
            FolderNameChooserViewModel viewModel = new(logger);

            await FolderNameChooserInteraction.RaiseAsync(viewModel);
            // A null DialogResult is treated as a cancel, and a blank name is ignored.
            if (viewModel.DialogResult.GetValueOrDefault()
                && !string.IsNullOrWhiteSpace(viewModel.FolderName))
            {
                // The trimmed name is compared case-insensitively with the selected folder's
                // direct subfolders, so " Work " clashes with an existing "work".
                var folderName = viewModel.FolderName.Trim();
                var subfolders = SelectedCalendarFolder.CalendarAccount.Folders.GetSubFolders(SelectedCalendarFolder.Id);
                if (subfolders.Any(x => x.Name.Equals(folderName, StringComparison.OrdinalIgnoreCase)))
                {
                    var notification = new Notification(
                        OfficeStrings.OSM_DuplicateFolderNameErrorTitle,
                        OfficeStrings.OSM_DuplicateFolderNameErrorMessage);
                    await ImportErrorInteraction.RaiseAsync(notification);
                }
                else
                {
                    ImportToNewFolderName = folderName;
                    // Starts the transition, which reaches OnTransitioningToNextPageAsync with the
                    // new name set.
                    NextCommand.Execute();
                }
            }
        }

        private async Task<bool> ImportAsync(Ical.Net.Calendar iCalendar, Account account,
            ulong? folderId, string folderName, ImportWizardContext context, IProgressReportObserver progressReportObserver)
        {
            var importSuccessful = false;

            try
            {
                // The account is looked up again; if it is missing, the method returns false
                // without throwing.
                ICalendarAccount calendarAccount = application.GetAccount<ICalendarAccount>(account);
                if (calendarAccount is not null)
                {
                    // The import work runs on a thread-pool thread and reads
                    // SelectedCalendarFolder, ImportToNewFolderName and SelectedImportOptions from
                    // this view model there.
                    await Task.Run(() =>
                    {
                        // An empty or unparsed calendar is turned into an exception, so it is
                        // logged, reported to analytics and rethrown like any other failure.
                        if (iCalendar is null || !iCalendar.Events.Any())
                        {
                            throw new Exception("No events in file.");
                        }

                        if (!folderId.HasValue)
                        {
                            // The new folder is placed under the selected folder with the next
                            // color from AppealingColors, and its Id becomes the target for the
                            // rest of the import.
                            Folder folder = SelectedCalendarFolder.CalendarAccount.Folders.CreateNewFolder(ImportToNewFolderName, SelectedCalendarFolder.Id, AppealingColors.NextColor);
                            folderId = folder.Id;
                        }


                        // Grouping by Uid passes each file UID once. The existing ids and the
                        // import option decide which ids count as new work.
                        var existingEventsIds = calendarAccount.Events.GetComponentIds(folderId.Value);
                        var eventsFromFilesIds = calendarAccount.Events.GetComponentIdsForImport(existingEventsIds, iCalendar?.Events?.GroupBy(e => e.Uid).Select(x => x.Key), folderId.Value, SelectedImportOptions);

                        // We are incrementing the total number of items after getting the existing events and ids to import, in order not to affect the percentage.
                        progressReportObserver.IncreaseTotal(eventsFromFilesIds.Count);

                        // Events are imported into the resolved folder with the same import
                        // option, reporting to the observer whose total was just raised.
                        calendarAccount.Events.ImportEvents(iCalendar,
                                folderId.Value,
                                SelectedImportOptions,
                                progressReportObserver,
                                true);

                        // Records the target folder on the shared context for later wizard pages;
                        // the ulong id is cast to int here.
                        context.ImportFolder = new AccountItem(account, (int)folderId.Value);
                    });
                    // Reached only after the background work finished without throwing.
                    importSuccessful = true;

                    analyticsService.TrySendWizardFinishedSuccessfullyAnalytics(context.ImportType);
                }

            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                analyticsService.TrySendWizardFailedAnalytics(context.ImportType, ex.Message);
                // Rethrown after logging and analytics so the caller's await sees the failure and
                // shows the error dialog.
                throw;
            }

            return importSuccessful;
        }

        protected override bool NextCommandCanExecute()
        {
            // Next is enabled by a pending new-folder name, or else by a selected
            // CalendarFolderViewModel that can create events; any other selected item type keeps
            // it disabled.
            var canExecute = !string.IsNullOrEmpty(ImportToNewFolderName);
            if (!canExecute)
            {
                if (SelectedCalendarFolder is CalendarFolderViewModel calendarFolder)
                {
                    canExecute = calendarFolder.CanCreateEvents;
                }
            }

            return canExecute;
        }

        #region IDisposable
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
        #endregion
    }
}
