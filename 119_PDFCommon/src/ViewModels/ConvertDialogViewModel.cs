/*
 * Converts a PDF to another format through a remote conversion client, and can then upload the
 * result to cloud storage. Convert reads the dialog parameters and builds a PdfConverter. It then
 * takes one of two paths. When freemium mode, connectivity and the OCR feature flag allow, it
 * checks OCR credits and consumables and may run with OCR or as a paid feature. Otherwise it runs
 * a plain conversion. Progress text flows from the converter into StateDescription through a
 * PropertyChanged handler. Every failure path returns null after showing or logging the error, and
 * the cancellation source lives only for the duration of the consumable-gated path.
 */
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
        /// <summary>
        /// Initial text shown before the converter reports its own state.
        /// </summary>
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
            // Only cancels; Convert disposes and clears the source in its own cleanup.
            cancellationTokenSource?.Cancel();
        }

        public string StateDescription
        {
            get => stateDescription;
            private set => SetProperty(ref stateDescription, value);
        }

        internal async Task<ConvertDialogResult> Convert(ConvertDialogParameters parameters)
        {
            var documentPath = parameters.SourceFilePath;
            Window parentWindow = PDFApplication.MainWindow;
            string targetFilePath = parameters.TargetFilePath;
            bool useOcr = parameters.UseOcr;
            // A cloud target is signalled only by CloudParameters being non-null.
            bool saveInDrive = parameters.CloudParameters != null;
            int? numberOfPages = parameters.NumberOfPages;
            SaveAsCloudFileParameters courParameters = parameters.CloudParameters;

            // The target format is the extension without its dot. Example: "report.docx" gives
            // "docx".
            IFileConverter pdfConverter = new PdfConverter(Path.GetExtension(targetFilePath).TrimStart('.'), brivoViaService, logger, new FileConvertParameters(documentPath, targetFilePath));
            // Unsubscribed in finally, so the converter does not keep this view model alive.
            pdfConverter.PropertyChanged += PdfConverterOnPropertyChanged;
            try
            {
                ConnectivityHelper.GetConnectionState(out bool isConnected, out bool isMetered, out bool isLimited);

                bool isFreemiumActive = AppConfiguration.FreemiumFunctionalityIsActive;
                bool isFeatureOn = FeatGen.IsEnabled(Feat.TorlatixOcr) && ABRegistry.Instance.ConfigAvailable;
                bool hasEnoughFreeConsumables = false;

                // A limited connection, being offline, freemium mode being off, or the feature
                // being off all fall back to the plain conversion path below.
                bool useElranexExport = isFreemiumActive && isConnected && isFeatureOn && !isLimited;
                if (useElranexExport)
                {
                    bool premiumFeatureAllowed = ABRegistry.Instance.IsAbTestEnabled(Feat.PdfToWpsApi.ToString()) && LicenseHelper.IsPaidFeatureEnabled(Feat.PdfToWpsApi);

                    // The source is stored in the field so that OnDialogClosed can cancel the
                    // availability check and the conversion.
                    using (cancellationTokenSource = new CancellationTokenSource())
                    {
                        CancellationToken token = cancellationTokenSource.Token;

                        (useOcr, targetFilePath) = await CheckForTorlatixAvailability(useOcr, numberOfPages, targetFilePath, token);

                        // Which consumable pool is checked depends on whether OCR survived the
                        // availability check.
                        hasEnoughFreeConsumables = PreflightHelper.HasConsumables(useOcr ? PreflightHelper.Torlatix : PreflightHelper.Pdf, numberOfPages);

                        // Lacking both free consumables and a paid allowance ends the conversion
                        // silently with a null result.
                        if (hasEnoughFreeConsumables || premiumFeatureAllowed)
                        {
                            await ConvertNetworkCallHelper.PerformActionWithBrivoVia(parentWindow, LocalizersRegistry.Localize("PDFExporUploadingDocument"),
                                    async (client) =>
                                    {
                                        await pdfConverter.ConvertFile(documentPath, targetFilePath, client, null, useOcr, token);
                                    });
                            if (!hasEnoughFreeConsumables && premiumFeatureAllowed)
                            {
                                QuareFen.Telemetry.MsTelemetry.Instance.SendMessage($"Upgrade - converting with {(useOcr ? "Torlatix" : "PDF")} license API");
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    string targetExtension = System.IO.Path.GetExtension(targetFilePath);
                    // Legacy targets are moved to their XML formats. Example: "a.doc" becomes
                    // "a.docx".
                    if (targetExtension is ".doc" or ".xls")
                    {
                        targetFilePath += "x";
                    }
                    
                    await ConvertNetworkCallHelper.PerformActionWithBrivoVia(parentWindow, LocalizersRegistry.Localize("PDFExporUploadingDocument"),
                        async (client) =>
                        {
                            // This path never uses OCR and passes no cancellation token.
                            await pdfConverter.ConvertFile(documentPath, targetFilePath, client, null, false);
                        });
                }

                if (saveInDrive)
                {
                    // The upload uses no token, so closing the dialog does not stop it; a failed
                    // upload throws and is handled by the general catch.
                    courParameters = await SaveInTelreZo(courParameters, targetFilePath, CancellationToken.None);
                }

                return new ConvertDialogResult(targetFilePath, courParameters);
            }
            catch (MSOfflineRequestException ex)
            {
                // Each handled failure shows its own message and returns null, so callers treat
                // null as "no result".
                ex.ShowMustBeConnectedToTheInternetDialog();
                return null;
            }
            catch (MiraLor.BrivoVia.Errors.BrivoViaException ex)
            {
                CommonHandleError.HandleAPIException(ex);
                return null;
            }
            catch (Exception ex)
            {
                logger.LogError("Converting document failed", ex);
                CommonHandleError.HandlePDFConversionError(parentWindow);
                return null;
            }
            finally
            {
                if (cancellationTokenSource != null)
                {
                    cancellationTokenSource.Dispose();
                    cancellationTokenSource = null;
                }
                
                pdfConverter.PropertyChanged -= PdfConverterOnPropertyChanged;
            }
        }

        private void PdfConverterOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IFileConverter.StateDescription))
                StateDescription = ((PdfConverter) sender).StateDescription;
        }

        /// <summary>
        /// Returns OCR as off, with the path unchanged, unless OCR was requested and the account or
        /// anonymous credit count covers the page count. A null page count makes the lifted
        /// comparison false. Errors other than cancellation are swallowed, so the conversion falls
        /// back to no OCR; cancellation still propagates.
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
            // Keeps the parent and file ids and replaces the name and path with those of the
            // converted file.
            SaveAsCloudFileParameters courParameters = new SaveAsCloudFileParameters(parameters.ParentId, parameters.FileId,
                Path.GetFileName(convertedFilePath), convertedFilePath);
            
            bool tryUploadToTelreZo = await new FileSaver(PDFApplication.MainWindow).TryUploadToTelreZo(courParameters, token);
            
            if (!tryUploadToTelreZo)
                throw new InvalidOperationException("Could not upload to TelreZo");
            
            return courParameters;
        }
    }
}
