/*
 * Lets the user pick where a PST file is imported, either an account's root folder or a specific
 * mail folder, and which kinds of items to take: messages, events and contacts. When the page is
 * shown, the kinds are narrowed to the group the wizard was opened with. Every setter that the
 * Next check reads re-evaluates that command. On Next, OnTransitioningToNextPageAsync may first
 * ask how calendars and contacts are placed, then runs ImportAsync inside a progress dialog
 * wrapped by the base class's file error handling. The outcome decides which layout the app goes
 * to afterwards, or whether an error dialog is shown.
 */
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.App.ImportWizard.Interfaces;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Import.Pst;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.Analytics;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Threading;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages
{
    internal class SelectTargetFolderForPstImportPage : ImportWizardPageViewModel, IDisposable
    {
        private readonly IApplication application;
        private readonly IImportWizardAnalyticsService analyticsService;

        private List<TargetImportAccountViewModel> accounts;
        private TargetImportAccountViewModel selectedAccount;
        private ImportLocationType importLocation;
        private ImportOptions selectedImportOptions = ImportOptions.AddMessagesToExistingConversations;
        private ITreeViewDataSource dataSource;
        private MailAccountItemViewModel selectedMailFolder;

        public ShowProgressInteractionRequest ShowProgressInteractionRequest { get; } = new ShowProgressInteractionRequest();
        public InteractionRequest<Notification, MessageBoxResult> ImportErrorInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();
        public InteractionRequest<CustomButtonsTextNotification, MessageBoxResult> ImportCalendarAndContactsOriginalStructureOrIntoDefaultFolderInteraction { get; } = new InteractionRequest<CustomButtonsTextNotification, MessageBoxResult>();

        private bool disposedValue;

        private bool importMessages = true;
        private bool importEvents = true;
        private bool importContacts = true;

        public SelectTargetFolderForPstImportPage(
            IWizardPageRouter<ImportWizardPage> router,
            ImportWizardContext context,
            ILogger logger,
            IExceptionHelper exceptionHelper,
            IApplication application,
            ILocalizationService localization,
            IDispatcher dispatcher,
            Func<AccountType, ITreeViewDataSource> treeViewDataSourceFactory,
            IImportWizardAnalyticsService analyticsService) : base(router, context, logger, localization, dispatcher)
        {
            this.application = application;
            this.analyticsService = analyticsService;

            // The folder tree is built for mail accounts, and its observer is switched off.
            DataSource = treeViewDataSourceFactory(AccountType.Mail);
            DataSource.IsObserverEnabled = false;

            // Only user accounts that resolve to a mail account are kept. SelectedAccount starts
            // at the first one, or null when there are none, which keeps Next disabled for the
            // root folder choice.
            Accounts = application.UserAccounts
                .Select(a => application.GetAccount<IMailAccount>(a))
                .Where(a => a != null)
                .Select(a => new TargetImportAccountViewModel(a.Account, a.Name))
                .ToList();
            SelectedAccount = Accounts.FirstOrDefault();
        }

        public ImportOptions SelectedImportOptions
        {
            get => selectedImportOptions;
            set => SetProperty(ref selectedImportOptions, value);
        }

        public List<TargetImportAccountViewModel> Accounts
        {
            get => accounts;
            set => SetProperty(ref accounts, value);
        }

        public TargetImportAccountViewModel SelectedAccount
        {
            get => selectedAccount;
            set
            {
                // Each setter read by NextCommandCanExecute raises CanExecuteChanged when its
                // value changes, so the Next button follows the current choices.
                if (SetProperty(ref selectedAccount, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ImportLocationType ImportLocation
        {
            get => importLocation;
            set
            {
                if (SetProperty(ref importLocation, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ITreeViewDataSource DataSource
        {
            get => dataSource;
            set => SetProperty(ref dataSource, value);
        }

        public MailAccountItemViewModel SelectedMailFolder
        {
            get => selectedMailFolder;
            set
            {
                if (SetProperty(ref selectedMailFolder, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ImportMessages
        {
            get => importMessages;
            set
            {
                if (SetProperty(ref importMessages, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ImportEvents
        {
            get => importEvents;
            set
            {
                if (SetProperty(ref importEvents, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ImportContacts
        {
            get => importContacts;
            set
            {
                if (SetProperty(ref importContacts, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        protected internal override Task PageShownAsync(ImportWizardContext context)
        {
            // Only clears flags, never sets them back. For example, CalendarFiles leaves only
            // ImportEvents true. With None or any other group, the current values stay, and they
            // are all true by default.
            if (context.InitialImportGroupType != ImportGroupType.None)
            {
                if (context.InitialImportGroupType == ImportGroupType.MailFiles)
                {
                    ImportEvents = false;
                    ImportContacts = false;
                }
                else if (context.InitialImportGroupType == ImportGroupType.CalendarFiles)
                {
                    ImportMessages = false;
                    ImportContacts = false;
                }
                else if (context.InitialImportGroupType == ImportGroupType.ContactsFiles)
                {
                    ImportMessages = false;
                    ImportEvents = false;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Always returns true, so the wizard moves on whether the import succeeded, was cancelled,
        /// was declined in the dialog or failed. The outcome shows only through ImportFolder,
        /// RedirectLayoutType and the error dialog.
        /// </summary>
        protected override async Task<bool> OnTransitioningToNextPageAsync(ImportWizardContext context)
        {
            bool importSuccessful = false;
            bool generalError = false;

            // An OperationCanceledException reaching this try is swallowed quietly. Any other
            // exception sets generalError for the error dialog. IOExceptions mostly stop inside
            // HandleFileErrorsAsync and so never set it.
            try
            {
                bool canImport = true;

                bool importAllCalendarsAndContactsIntoDefaultFolder = false;

                Account account = null;
                if (ImportLocation == ImportLocationType.AccountRootFolder)
                {
                    account = SelectedAccount.Account;
                }
                else if (ImportLocation == ImportLocationType.SpecificFolder)
                {
                    // This relies on SelectedMailFolder being set, which NextCommandCanExecute
                    // requires for this location.
                    account = SelectedMailFolder.Account.Account;
                }

                // With any other location value, account stays null and no question is asked.
                if (account != null)
                {
                    IContactsAccount contactsAccount = application.GetAccount<IContactsAccount>(account);
                    ICalendarAccount calendarAccount = application.GetAccount<ICalendarAccount>(account);
                    // The question is asked only when contacts go to a Graph account or events go
                    // to an Exchange account. Yes sets the default-folder choice and No leaves it
                    // false. Any other answer leaves canImport false, so no import runs and no
                    // error dialog appears.
                    if ((contactsAccount != null && ImportContacts && contactsAccount.ProtocolType == ProtocolType.Graph) ||
                        (calendarAccount != null && ImportEvents && calendarAccount.ProtocolType == ProtocolType.Exchange))
                    {
                        CustomButtonsTextNotification importCalendarAndContactsOriginalStructureOrIntoDefaultFolderInteractionNotification = new CustomButtonsTextNotification(
                            OfficeStrings.OSM_ImportWizard_ImportContactsOriginalStructureOrIntoDefaultFolderDialogTitle,
                            OfficeStrings.OSM_ImportWizard_ImportContactsOriginalStructureOrIntoDefaultFolderDialogMessage)
                        {
                            YesButtonText = OfficeStrings.OSM_ImportWizard_ImportContactsOriginalStructureOrIntoDefaultFolderYesButtonText,
                            NoButtonText = OfficeStrings.OSM_ImportWizard_ImportContactsOriginalStructureOrIntoDefaultFolderNoButtonText
                        };
                        MessageBoxResult dialogResult = await ImportCalendarAndContactsOriginalStructureOrIntoDefaultFolderInteraction.RaiseAsync(importCalendarAndContactsOriginalStructureOrIntoDefaultFolderInteractionNotification);
                        if (dialogResult == MessageBoxResult.Yes)
                        {
                            importAllCalendarsAndContactsIntoDefaultFolder = true;
                        }

                        canImport = dialogResult == MessageBoxResult.Yes || dialogResult == MessageBoxResult.No;
                    }
                }

                // HandleFileErrorsAsync may run this lambda again after a file-in-use Retry, and
                // each attempt overwrites importSuccessful. If the page is already closed, nothing
                // runs and importSuccessful stays false.
                if (canImport)
                {
                    await HandleFileErrorsAsync(
                        context,
                        async () =>
                        {
                            // The progress request hands ImportAsync an observer to report to and
                            // a cancellation token.
                            importSuccessful = await ShowProgressInteractionRequest.RaiseAsync(
                                async (progressReportObserver, progressReportCancellationToken) =>
                                    await ImportAsync(
                                        context,
                                        importAllCalendarsAndContactsIntoDefaultFolder,
                                        progressReportObserver,
                                        progressReportCancellationToken));
                        });
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                generalError = true;
                logger.LogError(ex);
            }

            if (importSuccessful)
            {
                // ImportFolder is cleared after a success. A redirect layout is set only when
                // exactly one kind was imported; for example, messages alone gives Mail. With two
                // or three kinds, RedirectLayoutType keeps its previous value.
                context.ImportFolder = null;

                if (ImportMessages && !ImportEvents && !ImportContacts)
                {
                    context.RedirectLayoutType = MainLayoutType.Mail;
                }
                else if (!ImportMessages && ImportEvents && !ImportContacts)
                {
                    context.RedirectLayoutType = MainLayoutType.Calendar;
                }
                else if (!ImportMessages && !ImportEvents && ImportContacts)
                {
                    context.RedirectLayoutType = MainLayoutType.Contacts;
                }
            }
            else if (generalError)
            {
                // This dialog names the selected file. It appears only for general errors, not for
                // cancellation or a declined question.
                Notification importErrorNotification = new Notification(
                    OfficeStrings.OSM_ImportWizard_ImportErrorDialogTitle,
                    string.Format(
                        OfficeStrings.OSM_ImportWizard_ImportErrorDialogMessage,
                        context.SelectedFileName));

                await ImportErrorInteraction.RaiseAsync(importErrorNotification);
            }

            return true;
        }

        /// <summary>
        /// Returns false without importing when SelectedAccount is null, even when a specific
        /// folder is chosen. The target account and folder id are resolved again from the current
        /// choices, and folderId stays 0 for the account root.
        /// </summary>
        private async Task<bool> ImportAsync(
            ImportWizardContext context,
            bool importAllCalendarsAndContactsIntoDefaultFolder,
            IProgressReportObserver progressReportObserver,
            System.Threading.CancellationToken cancellationToken)
        {
            PstImportContext importContext;
            bool importSucceeded = false;

            if (SelectedAccount != null)
            {
                try
                {                    
                    Account account = null;
                    ulong folderId = 0;
                    if (ImportLocation == ImportLocationType.AccountRootFolder)
                    {
                        account = SelectedAccount.Account;
                    }
                    else if (ImportLocation == ImportLocationType.SpecificFolder)
                    {
                        account = SelectedMailFolder.Account.Account;
                        folderId = SelectedMailFolder.Id;
                    }

                    // Each GetAccount result may be null for an account that lacks that kind. The
                    // context receives the three kind flags, the three accounts, the folder id and
                    // the default-folder choice.
                    importContext = new PstImportContext(
                            ImportMessages, ImportEvents, importContacts,
                            application.GetAccount<IMailAccount>(account),
                            application.GetAccount<ICalendarAccount>(account),
                            application.GetAccount<IContactsAccount>(account),
                            folderId,
                            importAllCalendarsAndContactsIntoDefaultFolder);

                    // Counting and importing both run on the thread pool with the same token.
                    // Counting comes first so the observer's total is set before Import reports
                    // progress, and the count is cast to int for IncreaseTotal.
                    await Task.Run(() =>
                    {
                        var itemsCount = context.PstImportService.GetItemsCount(importContext, cancellationToken);
                        progressReportObserver.IncreaseTotal((int)itemsCount);

                        context.PstImportService.Import(importContext, progressReportObserver, cancellationToken);
                    });


                    // Success is recorded and reported only after Import returns without throwing.
                    importSucceeded = true;
                    analyticsService.TrySendWizardFinishedSuccessfullyAnalytics(context.ImportType);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown with no logging or analytics, so the callers treat
                    // it as a quiet stop.
                    throw;
                }
                catch (Exception ex)
                {
                    // Other failures are logged and reported with the exception message, then
                    // rethrown. That lets HandleFileErrorsAsync show a file dialog, or lets the
                    // transition method set generalError.
                    logger.LogError(ex);
                    analyticsService.TrySendWizardFailedAnalytics(context.ImportType, ex.Message);
                    throw;
                }
            }

            return importSucceeded;
        }

        /// <summary>
        /// Next is enabled only when at least one kind is chosen and the target is usable. The root
        /// folder needs an account. A specific folder must be set and must not be the root, a
        /// system folder, or a folder with the NoSelect or All attribute. Any other location leaves
        /// Next disabled.
        /// </summary>
        protected override bool NextCommandCanExecute()
        {
            bool canExecute = false;

            if (ImportMessages || ImportEvents || ImportContacts)
            {
                if (ImportLocation == ImportLocationType.AccountRootFolder)
                {
                    canExecute = SelectedAccount != null;
                }
                else if (ImportLocation == ImportLocationType.SpecificFolder)
                {
                    MailAccountItemViewModel selectedFolder = SelectedMailFolder;
                    if (selectedFolder != null)
                    {
                        canExecute = !selectedFolder.IsRoot && !selectedFolder.FolderFlags.HasFlag(FolderFlags.System) && !selectedFolder.FolderAttributes.HasFlag(MailFolderAttributes.NoSelect) && !selectedFolder.FolderAttributes.HasFlag(MailFolderAttributes.All);
                    }
                }
            }

            return canExecute;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }

    /// <summary>
    /// Pairs an account with the name shown for it in the Accounts list.
    /// </summary>
    public class TargetImportAccountViewModel
    {
        public TargetImportAccountViewModel(Account account, string name)
        {
            Account = account;
            Name = name;
        }

        public Account Account { get; }
        public string Name { get; }
    }
}
