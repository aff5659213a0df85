/*
 * Lets the user pick the kind of file to import and then the file itself, and stores both on the
 * shared ImportWizardContext that later pages read. When the page is shown, a preset import group
 * on the context narrows the list of sources, selects the first one left and may mark the first
 * page as skippable. Moving to the address book, calendar or PST folder page opens the file
 * dialog. PST and OST files are opened through a service built by the injected factory, and that
 * service is stored on the context for the folder page. A failed PST open is logged and reported
 * through ImportErrorInteraction, and the transition returns false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.App.ImportWizard.Interfaces;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Import.Pst;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages
{
    public class ChooseImportSourcePage : ImportWizardPageViewModel, IDisposable
    {
        private readonly IInputOutputService inputOutputService;
        private readonly IImportWizardAnalyticsService analyticsService;
        /// <summary>
        /// Builds a PST import service for one file path; it is called once for each chosen PST or
        /// OST file, before OpenPstFile.
        /// </summary>
        private readonly Func<string, IPstImportService> pstImportServiceFactory;

        /// <summary>
        /// Raised with a title and a message naming the file when opening a PST or OST file fails.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ImportErrorInteraction { get; } =
            new InteractionRequest<Notification, MessageBoxResult>();

        /// <summary>
        /// Sources allowed for each preset import group. Both groups keep PstOstFile, so filtering
        /// by either one leaves two sources. A group missing from this map leaves all three sources
        /// in place.
        /// </summary>
        private readonly IDictionary<ImportGroupType, IList<ImportType>> importGroupToImportTypeMap =
            new Dictionary<ImportGroupType, IList<ImportType>>()
            {
                {
                    ImportGroupType.MailFiles,
                    new List<ImportType>()
                    {
                        ImportType.IcsFile,
                        ImportType.PstOstFile,
                    }
                },
                {
                    ImportGroupType.ContactsFiles,
                    new List<ImportType>()
                    {
                        ImportType.VcfFile,
                        ImportType.PstOstFile,
                    }
                },
            };

        #region Constructor

        public ChooseImportSourcePage(
            IWizardPageRouter<ImportWizardPage> router,
            ImportWizardContext context,
            ILogger logger,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IInputOutputService inputOutputService,
            IImportWizardAnalyticsService analyticsService,
            Func<string, IPstImportService> pstImportServiceFactory)
            : base(router, context, logger, localization, dispatcher)
        {
            this.inputOutputService = inputOutputService;
            this.analyticsService = analyticsService;
            this.pstImportServiceFactory = pstImportServiceFactory;
        }

        #endregion

        #region IImportWizardPage

        protected internal override Task PageShownAsync(ImportWizardContext context)
        {
            var initialImportGroupType = context.InitialImportGroupType;
            // With no preset group, the full list and the default IcsFile selection stay as they
            // are. Example: MailFiles removes VcfFile and leaves IcsFile and PstOstFile, so
            // IcsFile is selected and SkipFirstPage becomes false because two sources remain.
            if (initialImportGroupType != ImportGroupType.None)
            {
                if (this.importGroupToImportTypeMap.TryGetValue(initialImportGroupType, out var importTypesList))
                {
                    this.ImportSources.RemoveAll(x => !importTypesList.Contains(x));
                }

                this.SelectedImportSource = this.ImportSources.First();

                // True only when filtering leaves exactly one source; with the lists in the map,
                // each group leaves two.
                context.SkipFirstPage = this.ImportSources.Count == 1;
            }

            return Task.CompletedTask;
        }

        #endregion

        #region IWizardPage

        protected override async Task<bool> TryTransitionToPageAsync(ImportWizardContext context, ImportWizardPage next)
        {
            bool result = false;
            // Only these three targets run the file selection; any other target returns false.
            if (next == ImportWizardPage.SelectAddressBook
                || next == ImportWizardPage.SelectCalendar
                || next == ImportWizardPage.ChoosePstFolders)
            {
                result = await this.OnTransitioningToNextPageAsync(context);
            }

            return result;
        }

        protected override async Task<bool> OnTransitioningToNextPageAsync(ImportWizardContext context)
        {
            bool result = false;
            // An empty SelectedFileName means no file has been opened yet, so the dialog is shown.
            // Once a file is chosen, going forward again with the same source reuses that file.
            // A different source clears the chosen file so the dialog is shown again.
            if (context.ImportType != this.SelectedImportSource)
            {
                context.SelectedFileName = string.Empty;
            }

            if (string.IsNullOrEmpty(context.SelectedFileName))
            {
                // The source is stored on the context before the dialog opens, so the filter below
                // and later pages see it. If the user cancels, SelectedFileName stays empty and
                // the next attempt shows the dialog again.
                context.ImportType = this.SelectedImportSource;

                // Sent each time the dialog is about to open, so cancelling and retrying sends it
                // again.
                this.analyticsService.TrySendWizardStartedAnalytics(context.InitialImportGroupType);

                // Ics and Vcf each allow one extension, PST/OST uses a predefined set, and any
                // other type passes null as the filter.
                FileExtensions? filter = context.ImportType switch
                {
                    ImportType.IcsFile => FileExtensions.From(FileExtensions.Ics),
                    ImportType.VcfFile => FileExtensions.From(FileExtensions.Vcf),
                    ImportType.PstOstFile => FileExtensions.PstOst,
                    _ => null
                };

                var fileList = this.inputOutputService.OpenFileDialog(
                    null,
                    OfficeStrings.OSM_ImportWizard_ImportFileDialogTitle,
                    filter,
                    false
                );

                // A null or empty list leaves result false.
                if (fileList != null && fileList.Any())
                {
                    // Only the first returned path is used.
                    string fileNameToOpen = fileList.First();

                    if (context.ImportType == ImportType.PstOstFile)
                    {
                        try
                        {
                            // SelectedFileName and PstImportService are written only after
                            // OpenPstFile returns. A failed open therefore leaves SelectedFileName
                            // empty, and the dialog opens again on the next attempt. The lambda
                            // captures result and sets it.
                            await this.HandleFileErrorsAsync(context, () =>
                            {
                                IPstImportService pstImportService = this.pstImportServiceFactory(fileNameToOpen);
                                pstImportService.OpenPstFile();
                                context.SelectedFileName = fileNameToOpen;
                                context.PstImportService = pstImportService;
                                result = true;
                                return Task.CompletedTask;
                            });
                        }
                        catch (Exception e)
                        {
                            // Exceptions that escape HandleFileErrorsAsync end up here: they are
                            // logged and shown with the file path, and result stays false.
                            this.logger.LogError(e);
                            var notification = new Notification(
                                OfficeStrings.OSM_ImportWizard_ImportErrorDialogTitle,
                                string.Format(OfficeStrings.OSM_ImportWizard_ImportErrorDialogMessage, fileNameToOpen)
                            );

                            await this.ImportErrorInteraction.RaiseAsync(notification);
                        }
                    }
                    else
                    {
                        // ICS and VCF files are not opened here; only the path is stored, for the
                        // next page to read.
                        context.SelectedFileName = fileNameToOpen;
                        result = true;
                    }
                }
            }
            else
            {
                // The source is unchanged and a file was already chosen, so that file is reused
                // without another dialog, along with the PST service already on the context.
                context.ImportType = this.SelectedImportSource;
                result = true;
            }

            if (result)
            {
                // Sent only when the transition succeeds, whether a new file was opened or an
                // earlier one was reused.
                this.analyticsService.TrySendImportSourceSelectedAnalytics(context.ImportType);
            }

            return result;
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// All three sources are offered until PageShownAsync filters them by the preset group.
        /// </summary>
        private ObservableCollection<ImportType> importSources = new ObservableCollection<ImportType>()
        {
            ImportType.IcsFile,
            ImportType.VcfFile,
            ImportType.PstOstFile,
        };
        public ObservableCollection<ImportType> ImportSources
        {
            get => this.importSources;
            set => this.SetProperty(ref this.importSources, value);
        }

        private ImportType selectedImportSource = ImportType.IcsFile;
        public ImportType SelectedImportSource
        {
            get => this.selectedImportSource;
            set => this.SetProperty(ref this.selectedImportSource, value);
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
