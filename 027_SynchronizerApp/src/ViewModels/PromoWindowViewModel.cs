/*
 * Backs a promo dialog whose single command opens a download link and then closes the dialog. The
 * URL builder supplies the link, and the process starter opens it with the system's associated
 * application. If opening fails, the error is logged and a generic error dialog is shown.
 */
#nullable enable

using MiraLor.DialogServices;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization;
using Prism.Commands;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Web;
using System;
using System.Windows.Input;
using IDialogService = SynchronizerApp.DialogServices.IDialogService;

namespace SynchronizerApp.ViewModels
{
    public class PromoWindowViewModel : DialogAware
    {
        private readonly ISynchronizerUrlBuilder urlBulder;
        private readonly AsyncProcessStarter processStarter;
        private readonly IDialogService dialogService;
        private readonly ILogger logger;

        public PromoWindowViewModel(
            ISynchronizerUrlBuilder urlBulder,
            AsyncProcessStarter processStarter,
            IDialogService dialogService,
            ILogger logger)
        {
            this.urlBulder = urlBulder;
            this.processStarter = processStarter;
            this.dialogService = dialogService;
            this.logger = logger;

            DownloadOfficeSuiteCommand = new DelegateCommand(DownloadOfficeSuite);
        }

        public ICommand DownloadOfficeSuiteCommand { get; }

        /// <summary>
        /// Declared async void so it fits the parameterless Action that DelegateCommand takes;
        /// awaited failures are handled in the catch below.
        /// </summary>
        private async void DownloadOfficeSuite()
        {
            string url = urlBulder.BuildDownloadOfficeSuite();
            try
            {
                await processStarter.OpenFileUsingAssociatedApplication(url);
            }
            catch (Exception ex)
            {
                logger.LogError("Open OfficeSuite download Url failed: ", ex);
                dialogService.ShowGenericError();
            }

            // Reached after both success and a handled failure, so the dialog closes in either
            // case.
            RaiseRequestClose();
        }
    }
}
