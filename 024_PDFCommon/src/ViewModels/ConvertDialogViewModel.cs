/*
 * Runs a PDF conversion behind a progress dialog. Convert decides whether any conversion is
 * needed, picks the output format and the engine, converts into a temporary file and, for the
 * TelreZo destination, uploads that file. While the conversion runs, the converter's
 * StateDescription changes are mirrored here for display. One cancellation source per Convert call
 * is shared by the quota check, the conversion and the upload, and OnDialogClosed cancels it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Utils.FilesConversion;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using MiraLor.BrivoVia;
using OfficeSuite.Localization;
using OfficeSuite.Localization.Contracts;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using OfficeSuite.BrivoVia.FileTransfer;
using MiraLor.Utils;
using QuareFen.Framework.Wpf.Localization;
using TelreZo.Contracts.Transfer;
using CloudServices.ApiClient.Contracts.Transfer;

#nullable enable
namespace PDFCommon.ViewModels
{
    internal class ConvertDialogViewModel : DialogAware
    {
        /// <summary>
        /// Null until Convert runs; the null-conditional call in OnDialogClosed makes closing
        /// before that a no-op.
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource;
        private readonly IBrivoViaService brivoViaService;
        private readonly ILogger logger;
        private readonly IHttpFileTransfer fileTransfer;

        /// <summary>
        /// Text shown until the converter reports its own state.
        /// </summary>
        private string stateDescription = LocalizersRegistry.Localize(nameof(TagNames.PDFExporUploadingDocument));

        public ConvertDialogViewModel(IBrivoViaService brivoViaService, ILogger logger, IHttpFileTransfer fileTransfer)
        {
            this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.fileTransfer = fileTransfer;
        }

        public override void OnDialogClosed() => cancellationTokenSource?.Cancel();

        public string StateDescription
        {
            get => this.stateDescription;
            private set => this.SetProperty(ref this.stateDescription, value);
        }

        internal async Task<ConvertDialogResult> Convert(ConvertDialogParameters parameters)
        {
            // Without OCR, conversion only runs for the TelreZo destination; otherwise an empty
            // path tells the caller nothing was converted.
            if (!parameters.UseOcr && parameters.ExportDestination != ExportDestination.TelreZo)
            {
                return new ConvertDialogResult { TempFilePath = string.Empty };
            }

            // The using declaration disposes the converter when Convert returns or throws, after
            // the finally block has already unsubscribed the handler.
            using var converter = new PdfConverter(brivoViaService);
            try
            {
                this.cancellationTokenSource = new CancellationTokenSource();

                // Initialization is awaited before subscribing, so state changes raised during
                // initialization are not forwarded.
                await converter.InitializeAsync(cancellationToken: this.cancellationTokenSource.Token);

                converter.PropertyChanged += this.PdfConverterOnPropertyChanged;

                string inputFilePath = parameters.InputFilePath;
                // With OCR, Excel yields xlsx and any other format yields docx; without OCR the
                // output stays pdf.
                string outputFileFormat = parameters.UseOcr ?
                    parameters.ExportFormat == ExportFormat.Excel ? "xlsx" : "docx"
                    : "pdf";

                // Uploads to TelreZo are always pdf, even when OCR was requested.
                if (parameters.ExportDestination == ExportDestination.TelreZo)
                {
                    outputFileFormat = "pdf";
                }

                string convertedFilePath = FilesConversionHelper.GenerateTempFilePath(outputFileFormat);

                // The torlatix engine is used only when OCR is requested and the remaining quota
                // covers the page count.
                bool useTorlatix = await this.CheckForTorlatixAvailability(parameters.UseOcr, parameters.NrOfPages, this.cancellationTokenSource.Token);

                // TelreZo uploads identify the app by its own name, while other destinations use
                // the cloud application name.
                string appName = parameters.ExportDestination == ExportDestination.TelreZo
                   ? InstallationInfo.GetInstance().GetAppName()
                   : InstallationInfo.GetInstance().GetCloudApplicationName();

                await converter.ConvertPdfAsync(
                    appName,
                    inputFilePath,
                    convertedFilePath,
                    outputFileFormat: outputFileFormat,
                    useTorlatix: useTorlatix,
                    ocrLanguage: parameters.OcrLanguage,
                    cancellationToken: this.cancellationTokenSource.Token);

                var result = new ConvertDialogResult
                {
                    TempFilePath = convertedFilePath
                };

                if (parameters.ExportDestination == ExportDestination.TelreZo)
                {
                    // A failed upload throws from SaveInTelreZo, so Convert then returns no result
                    // and the converted temp file path is not passed back.
                    result.UploadedItemResponse = await this.SaveInTelreZo(parameters.UploadParameters, convertedFilePath, cancellationTokenSource.Token);
                }

                if (useTorlatix)
                {
                    // Page count is reported only for torlatix runs, so the caller can account for
                    // consumed pages.
                    result.TorlatixUsedPagesCount = converter.TorlatixReportedPageCount;
                }

                return result;
            }
            finally
            {
                converter.PropertyChanged -= this.PdfConverterOnPropertyChanged;
            }
        }

        /// <summary>
        /// Only StateDescription changes are forwarded, and the sender is cast to PdfConverter
        /// because that is the only object this handler is attached to.
        /// </summary>
        private void PdfConverterOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.StateDescription))
            {
                this.StateDescription = ((PdfConverter)sender!).StateDescription;
            }
        }

        /// <summary>
        /// Returns false without any request when OCR is off. Any failure of the quota lookup other
        /// than cancellation also gives false, so conversion goes ahead with useTorlatix false
        /// instead of failing, while cancellation still propagates. For example, 12 available pages
        /// against a 10-page document gives true, and 8 gives false.
        /// </summary>
        private async Task<bool> CheckForTorlatixAvailability(bool useOcr, int? numberOfPages, CancellationToken token)
        {
            bool useTorlatix = false;

            if (useOcr)
            {
                try
                {
                    // Logged-in users are checked against their account quota; otherwise the quota
                    // call is made without account credentials.
                    long availableOcrPages = this.brivoViaService.User.IsLogged
                                                 ? await this.brivoViaService.Api.GetAvailableConsumables(this.brivoViaService.User.Account, this.brivoViaService.User.Token, "torlatix", token)
                                                 : await this.brivoViaService.Api.GetAvailableConsumables("torlatix", token);
                    // A null page count makes this comparison false, so torlatix is not used.
                    useTorlatix = availableOcrPages >= numberOfPages;
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    // ignored
                }
            }

            return useTorlatix;
        }

        private async Task<SaveAsCloudFileParameters> SaveInTelreZo(SaveAsCloudFileParameters parameters, string convertedFilePath, CancellationToken token)
        {
            // Keeps the caller's parent and file ids but takes the name and path of the temp file.
            // This same object is returned to Convert as the upload result.
            SaveAsCloudFileParameters saveAsCloudFileParameters = new(
                parameters.ParentId,
                parameters.FileId,
                Path.GetFileName(convertedFilePath),
                convertedFilePath,
                true);

            FileSaver fileSaver = new((MSWindow)PDFApplication.MainWindow, fileTransfer);

            bool success = await fileSaver.TryUploadToTelreZo(saveAsCloudFileParameters, token);

            // A false result is turned into an exception so that Convert never returns a result
            // for a failed upload.
            if (!success)
            {
                throw new InvalidOperationException("Could not upload to TelreZo");
            }

            return saveAsCloudFileParameters;
        }
    }
}
