/*
 * Lets the user pick a contacts folder, then reads the VCF file chosen earlier, deserializes its
 * contacts and imports them into that folder behind a progress interaction. The constructor builds
 * a contacts tree data source with its observer switched off, and the selected folder decides
 * whether Next is enabled. On Next the whole file is read as text, a duplicates warning may be
 * asked, and ImportAsync runs the import on a background thread. Success stores the target folder
 * on the shared context. Any failure is logged and reported through ImportErrorInteraction. The
 * transition method returns true in every path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.App.ImportWizard.Interfaces;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Threading;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Wpf.Controls.TreeView;
using Prism.Commands;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages
{
    public class SelectAddressBookPage : ImportWizardPageViewModel, IDisposable
    {
        private readonly IApplication application;
        private readonly IImportWizardAnalyticsService analyticsService;
        private ITreeViewDataSource dataSource;
        private ContactsAccountItemViewModel selectedContactsFolder;

        /// <summary>
        /// Wraps the import call; the result of its RaiseAsync is the import's success flag.
        /// </summary>
        public ShowProgressInteractionRequest ShowProgressInteractionRequest { get; } =
            new ShowProgressInteractionRequest();

        public InteractionRequest<Notification, MessageBoxResult> ImportErrorInteraction { get; } =
            new InteractionRequest<Notification, MessageBoxResult>();

        /// <summary>
        /// Asked only when some contacts lack a component identifier and an option other than
        /// DoNotImportDuplicates is chosen; only a Yes answer continues.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ImportDuplicatesWarningInteraction { get; } =
            new InteractionRequest<Notification, MessageBoxResult>();

        #region Constructor

        public SelectAddressBookPage(
            IWizardPageRouter<ImportWizardPage> router,
            ImportWizardContext context,
            ILogger logger,
            IExceptionHelper exceptionHelper,
            IApplication application,
            ILocalizationService localization,
            IDispatcher dispatcher,
            Func<AccountType, ITreeViewDataSource> treeViewDataSourceFactory,
            IImportWizardAnalyticsService analyticsService)
            : base(router, context, logger, localization, dispatcher)
        {
            this.DataSource = treeViewDataSourceFactory(AccountType.Contacts);
            this.DataSource.IsObserverEnabled = false;

            this.application = application;
            this.analyticsService = analyticsService;
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// With this default the duplicates warning is never asked.
        /// </summary>
        private ImportOptions selectedImportOptions = ImportOptions.DoNotImportDuplicates;

        public ImportOptions SelectedImportOptions
        {
            get => this.selectedImportOptions;
            set => this.SetProperty(ref this.selectedImportOptions, value);
        }

        public ITreeViewDataSource DataSource
        {
            get => this.dataSource;
            set => this.SetProperty(ref this.dataSource, value);
        }

        public ContactsAccountItemViewModel SelectedContactsFolder
        {
            get => this.selectedContactsFolder;
            set
            {
                if (this.SetProperty(ref this.selectedContactsFolder, value))
                {
                    // Next is re-evaluated on each new selection, because NextCommandCanExecute
                    // depends on it.
                    this.NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion

        #region IWizardPage

        protected override async Task<bool> OnTransitioningToNextPageAsync(ImportWizardContext context)
        {
            // Built from the selected folder's account and id. NextCommandCanExecute allows Next
            // only for a ContactsFolderViewModel, which supplies the selection this line needs.
            AccountItem importFolderAccountItem =
                new AccountItem(this.SelectedContactsFolder.Account.Account, (int)this.SelectedContactsFolder.Id);

            IContactsAccount contactsAccount = this.application.GetAccount<IContactsAccount>(importFolderAccountItem.Account);
            // When no account is found, the import is skipped; the method still returns true and
            // ImportFolder stays unset.
            if (contactsAccount != null)
            {
                try
                {
                    string contactsString = string.Empty;

                    // The whole file is read into memory before deserializing, so read or parse
                    // errors land in the outer catch.
                    using (FileStream fileStream = File.OpenRead(context.SelectedFileName))
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        contactsString = streamReader.ReadToEnd();
                    }

                    var contacts = contactsAccount.ContactsDeserializer.Deserialize(contactsString).ToList();
                    bool userWantsToContinue = true;

                    // Example: one contact without a ComponentIdentifier plus an option other than
                    // DoNotImportDuplicates prompts the user. Declining skips the import; true is
                    // still returned and no ImportFolder is set.
                    if (contacts.Any(c => string.IsNullOrEmpty(c.ComponentIdentifier)) &&
                        this.SelectedImportOptions != ImportOptions.DoNotImportDuplicates)
                    {
                        Notification notification = new Notification(
                            OfficeStrings.OSM_ImportWizard_ImportDuplicatesWarningDialogTitle,
                            OfficeStrings.OSM_ImportWizard_ImportDuplicatesWarningMessage
                        );

                        userWantsToContinue =
                            await this.ImportDuplicatesWarningInteraction.RaiseAsync(notification) == MessageBoxResult.Yes;
                    }

                    if (userWantsToContinue)
                    {
                        // The delegate ignores the cancellation token and passes the observer on
                        // to ImportAsync.
                        var asyncOperationTask = this.ShowProgressInteractionRequest.RaiseAsync(
                            (progressReportObserver, progressReportCancellationToken) =>
                            {
                                return this.ImportAsync(contacts, importFolderAccountItem, context,
                                    progressReportObserver);
                            });

                        bool importSuccessful = false;

                        try
                        {
                            // An import failure is logged here and treated as unsuccessful.
                            importSuccessful = await asyncOperationTask;
                        }
                        catch (Exception e)
                        {
                            this.logger.LogError(e);
                        }

                        // ImportAsync returns false without throwing when the account can no
                        // longer be found, so that case also reaches the error branch.
                        if (importSuccessful)
                        {
                            context.ImportFolder = importFolderAccountItem;
                        }
                        else
                        {
                            Notification notification = new Notification(
                                OfficeStrings.OSM_ImportWizard_ImportErrorDialogTitle,
                                string.Format(OfficeStrings.OSM_ImportWizard_ImportErrorDialogMessage,
                                    context.SelectedFileName)
                            );

                            await this.ImportErrorInteraction.RaiseAsync(notification);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Catches failures before the import starts: reading the file, deserializing
                    // it or asking the duplicates question.
                    this.logger.LogError(e);

                    Notification notification = new Notification(
                        OfficeStrings.OSM_ImportWizard_ImportErrorDialogTitle,
                        string.Format(OfficeStrings.OSM_ImportWizard_ImportErrorDialogMessage,
                            context.SelectedFileName)
                    );

                    await this.ImportErrorInteraction.RaiseAsync(notification);
                }
            }

            // True even after an error or a declined warning; success shows only in
            // context.ImportFolder being set.
            return true;
        }

        private async Task<bool> ImportAsync(
            System.Collections.Generic.List<OfficeSuite.Contacts.Storage.Entities.Contact> contacts,
            AccountItem importFolderAccountItem,
            ImportWizardContext context,
            IProgressReportObserver progressReportObserver
        )
        {
            bool result = false;

            try
            {
                // The account is looked up again here rather than passed in from the caller.
                IContactsAccount contactsAccount = this.application.GetAccount<IContactsAccount>(importFolderAccountItem.Account);
                if (contactsAccount != null)
                {
                    await Task.Run(() =>
                    {
                        // An empty file becomes an exception, so it is logged, reported to
                        // analytics and shown as an error like any other failure.
                        if (!contacts.Any())
                        {
                            throw new Exception("No contacts in file.");
                        }

                        // Identifiers already stored in the target folder are compared with those
                        // in the file under the chosen import option, and the result sets the size
                        // of the progress total.
                        var existingComponentIdentifiers = contactsAccount.Contacts.GetComponentIds((ulong)importFolderAccountItem.Id);

                        var alreadyExistingComponentIdentifiers =
                            contactsAccount.Contacts.GetComponentIdsForImport(existingComponentIdentifiers,
                                contacts.Select(c => c.ComponentIdentifier),
                                (ulong)importFolderAccountItem.Id, this.SelectedImportOptions);

                        // The progress total grows by the number of identifiers that comparison
                        // returns, before ImportContacts reports progress against it.
                        progressReportObserver.IncreaseTotal(alreadyExistingComponentIdentifiers.Count);

                        // The folder id comes straight from SelectedContactsFolder, the same id
                        // used to build importFolderAccountItem.
                        contactsAccount.Contacts.ImportContacts(contacts, this.SelectedContactsFolder.Id,
                            this.SelectedImportOptions, progressReportObserver, true);
                    });

                    result = true;
                    // Success analytics are sent only after the background work finishes without
                    // throwing.
                    this.analyticsService.TrySendWizardFinishedSuccessfullyAnalytics(context.ImportType);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e);
                this.analyticsService.TrySendWizardFailedAnalytics(context.ImportType, e.Message);

                // Rethrown so that the caller's await also fails; the caller logs the error a
                // second time and shows the error dialog.
                throw;
            }

            return result;
        }

        #endregion

        #region IWizardPage

        protected override bool NextCommandCanExecute()
        {
            bool result = false;
            // Only a contacts folder that allows creating contacts enables Next; any other item
            // kind, and no selection, leave it disabled.
            if (this.SelectedContactsFolder is ContactsFolderViewModel contactsFolder)
            {
                result = contactsFolder.CanCreateContacts;
            }

            return result;
        }

        #endregion

        #region IDisposable

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
        }

        #endregion
    }
}
