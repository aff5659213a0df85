using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using MiraLor.Dialogs.ViewModels.ConvertPdf;
using MiraLor.Utils;
using MiraLor.Utils.Connectivity;
using MiraLor.Utils.FilesConversion;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Contracts;
using QuareFen.BrivoVia;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using PDFCommon.Utils;
using User = MiraLor.Controls.Dialogs.Login.Bag.User;

namespace PDFCommon.ViewModels
{
    internal class ConvertDialogViewModel : DialogAware
    {
        private string stateDescription = LocalizersRegistry.Localize("PDFExporUploadingDocument");
        private CancellationTokenSource cancellationTokenSource;

        private readonly IBrivoViaService brivoViaService;
        private readonly ILogger logger;

        public ConvertDialogViewModel(IBrivoViaService brivoViaService, ILogger logger)
        {
            this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public override void OnDialogClosed()
        {
            cancellationTokenSource?.Cancel();
        }

        public string StateDescription
        {
            get => stateDescription;
            private set => SetProperty(ref stateDescription, value);
        }

        internal async Task<ConvertDialogResult> Convert(ConvertDialogParameters parameters)
        {
            string targetFilePath = parameters.TargetFilePath;
            SaveAsCloudFileParameters courParameters = parameters.CloudParameters;

            using (cancellationTokenSource = new CancellationTokenSource())
            {
                CancellationToken token = cancellationTokenSource.Token;

                // OCR stays on only while the account's consumables cover the pages; the target may then
                // be switched to the x-suffixed extension.
                (bool useOcr, string ocrTargetFilePath) = await CheckForTorlatixAvailability(parameters.UseOcr, parameters.NumberOfPages, targetFilePath, token);
                targetFilePath = ocrTargetFilePath;

                var pdfConverter = new PdfConverter(parameters.TargetFormat, brivoViaService, logger,
                    new FileConvertParameters(parameters.SourceFilePath, targetFilePath)
                    {
                        NumberOfPages = parameters.NumberOfPages,
                        Languages = parameters.Languages,
                        ConvertOcrMode = useOcr ? ConvertOcrMode.Force : ConvertOcrMode.Never
                    });
                pdfConverter.PropertyChanged += PdfConverterOnPropertyChanged;
                try
                {
                    // The window reports a conversion that gives no file as its conversion error.
                    string convertedFilePath = await pdfConverter.Convert()
                        ?? throw new InvalidOperationException("The document was not converted");

                    if (courParameters != null)
                    {
                        // Upload runs after conversion and is not cancellable.
                        courParameters = await SaveInTelreZo(courParameters, convertedFilePath, CancellationToken.None);
                    }

                    return new ConvertDialogResult(convertedFilePath, courParameters);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    logger.LogError("Converting document failed", ex);
                    throw;
                }
                finally
                {
                    // Cleared so that OnDialogClosed does not cancel a disposed source once conversion ends.
                    cancellationTokenSource = null;
                    pdfConverter.PropertyChanged -= PdfConverterOnPropertyChanged;
                }
            }
        }

        private void PdfConverterOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PdfConverter.StateDescription))
                StateDescription = ((PdfConverter) sender).StateDescription;
        }

        /// <summary>
        /// Returns whether OCR is usable and the target path, which may be changed to the
        /// x-suffixed extension when OCR is used.
        /// </summary>
        private async Task<(bool useTorlatix, string targetFilePath)> CheckForTorlatixAvailability(bool useOcr, int? numberOfPages, string targetFilePath, CancellationToken token)
        {
            bool useTorlatix = false;
            if (useOcr)
            {
                try
                {
                    long torlatixConsumables = 0;
                    User user = brivoViaService.User;
                    if (user.IsLogged)
                        torlatixConsumables = await brivoViaService.Api.GetAvailableConsumables(user.Account, user.Token, "torlatix", token);
                    else
                        torlatixConsumables = await brivoViaService.Api.GetAvailableConsumables("torlatix", token);

                    // With numberOfPages null the comparison is false, so OCR is not used.
                    if (torlatixConsumables >= numberOfPages)
                    {
                        string targetExtension = System.IO.Path.GetExtension(targetFilePath);
                        if (targetExtension is ".doc" or ".xls")
                        {
                            targetFilePath += "x";
                        }

                        useTorlatix = true;
                    }
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                }
            }

            return (useTorlatix, targetFilePath);
        }

        private static async Task<SaveAsCloudFileParameters> SaveInTelreZo(SaveAsCloudFileParameters parameters, string convertedFilePath, CancellationToken token)
        {
            SaveAsCloudFileParameters courParameters = new SaveAsCloudFileParameters(parameters.ParentId, parameters.FileId,
                Path.GetFileName(convertedFilePath), convertedFilePath);
            
            bool tryUploadToTelreZo = await new FileSaver(PDFApplication.MainWindow).TryUploadToTelreZo(courParameters, token);
            
            if (!tryUploadToTelreZo)
                throw new InvalidOperationException("Could not upload to TelreZo");
            
            return courParameters;
        }
    }
}
