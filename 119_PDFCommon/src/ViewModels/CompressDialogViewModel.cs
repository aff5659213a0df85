/*
 * Runs a trial compression of the active PDF to show how much smaller it would get, then lets the
 * user save a compressed copy. The document view model is captured once at construction, and its
 * on-disk size is the baseline. StartCompression measures the compressed size in the document's
 * temp directory with a progress bar and a cancellation source. OnDialogClosed cancels that
 * source. SaveAs closes the dialog, hands the same options to the document view model, and runs
 * the normal save flow. The image settings are loaded from SettingsHelper when the view model is
 * created and are written back only after a trial finishes.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using PDF;
using PDFCommon.Utils;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;
using Prism.Events;

namespace PDFCommon.ViewModels
{
    internal class CompressDialogViewModel : DialogAware
    {
        /// <summary>
        /// The DPI setting stores an index into this list, not a DPI value.
        /// </summary>
        private readonly List<int> selectableDpiList = new List<int>() { 300, 240, 150, 96, 72 };

        private readonly ILogger logger;
        private readonly PdfDocumentViewModel pdfDocumentViewModel;

        private long fileSize;
        private CompressDialogState compressDialogState;
        private int progress;
        private long compressedSize;
        private bool showModifiedDocumentText;
        private bool compressionMakesSense = true;
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// These snapshot the stored settings; edits stay local until a compression run completes.
        /// </summary>
        private bool isCompressImagesEnabled = SettingsHelper.IsCompressImagesEnabled;
        private int compressImagesPercentage = SettingsHelper.CompressImagesPercentage;
        private bool isCompressImagesDpiEnabled = SettingsHelper.IsCompressImagesDpiEnabled;
        private int compressImagesDpi = SettingsHelper.CompressImagesDpi;
        
        public CompressDialogViewModel(ILogger logger)
        {
            this.logger = logger;
            pdfDocumentViewModel = PDFApplication.ActivePdfDocumentViewModel;
            try
            {
                // If either lookup fails, the error is only logged, leaving FileName null or the
                // sizes at zero.
                FileName = pdfDocumentViewModel.CurrentFile.FileName;
            }
            catch (Exception ex)
            {
                logger.LogError("Error initializing FileName", ex);
            }

            try
            {
                // Both start from the same file length; FileSize can later grow for a modified
                // document, while OriginalFileSize keeps the disk value.
                fileSize = OriginalFileSize = new FileInfo(pdfDocumentViewModel.LocalFilePath).Length;
            }
            catch (Exception ex)
            {
                logger.LogError("Error initializing OriginalFileSize", ex);
            }

            // The async work is started fire-and-forget, with failures passed to the logger by
            // Forget.
            SaveAsCommand = new DelegateCommand(() => SaveAs().Forget(logger));
            StartCompressionCommand = new DelegateCommand(() => StartCompression().Forget(logger));
        }

        public string FileName { get; }
        public long OriginalFileSize { get; }
        public List<int> SelectableDpiList => selectableDpiList;

        public long FileSize
        {
            get => fileSize;
            private set => SetProperty(ref fileSize, value);
        }

        public CompressDialogState CompressDialogState
        {
            get => compressDialogState;
            private set => SetProperty(ref compressDialogState, value);
        }

        public int Progress
        {
            get => progress;
            private set => SetProperty(ref progress, value);
        }
        
        public long CompressedSize
        {
            get => compressedSize;
            private set
            {
                if (SetProperty(ref compressedSize, value))
                    RaisePropertyChanged(nameof(SizeReduction));
            }
        }

        /// <summary>
        /// Percentage saved, computed in floating point. Example: FileSize 2,000,000 and
        /// CompressedSize 500,000 give 100 - 25 = 75.
        /// </summary>
        public double SizeReduction => 100 - 100.0 * CompressedSize / FileSize;

        public bool ShowModifiedDocumentText
        {
            get => showModifiedDocumentText;
            private set => SetProperty(ref showModifiedDocumentText, value);
        }

        public bool CompressionMakesSense
        {
            get => compressionMakesSense;
            private set => SetProperty(ref compressionMakesSense, value);
        }

        public bool IsCompressImagesEnabled
        {
            get => isCompressImagesEnabled;
            set => SetProperty(ref isCompressImagesEnabled, value);
        }

        public int CompressImagesPercentage
        {
            get => compressImagesPercentage;
            set => SetProperty(ref compressImagesPercentage, value);
        }

        public bool IsCompressImagesDpiEnabled
        {
            get => isCompressImagesDpiEnabled;
            set => SetProperty(ref isCompressImagesDpiEnabled, value);
        }

        public int CompressImagesDpi
        {
            get => compressImagesDpi;
            set => SetProperty(ref compressImagesDpi, value);
        }

        private CompressionOptions GetCompressionOptions()
        {
            CompressionOptions compressionOptions = new CompressionOptions();
            if (IsCompressImagesEnabled)
                compressionOptions.JpegQuality = 100 - CompressImagesPercentage;

            if (IsCompressImagesDpiEnabled)
                compressionOptions.MaxImageDPI = DpiSelectionToFloat(CompressImagesDpi);

            return compressionOptions;
        }

        /// <summary>
        /// Maps the stored index to a DPI. Example: index 2 gives 150; an index outside 0–4 throws.
        /// </summary>
        private double? DpiSelectionToFloat(int compressImagesDpi)
            => SelectableDpiList[compressImagesDpi];

        public ICommand StartCompressionCommand { get; }

        /// <summary>
        /// The state goes to InProgress before any awaits, so the dialog switches view at once.
        /// </summary>
        private async Task StartCompression()
        {
            CompressDialogState = CompressDialogState.InProgress;
            cancellationTokenSource = new CancellationTokenSource();

            try
            {
                CompressionOptions compressionOptions = GetCompressionOptions();
                // An edited document is first measured without compression options; the larger
                // result replaces FileSize, so the reduction is judged against the current
                // content.
                if (pdfDocumentViewModel.IsModified)
                {
                    long length = await pdfDocumentViewModel.Document.CalcSizeAsync(pdfDocumentViewModel.TempDir, cancellationTokenSource.Token, null, null);
                    if (length > FileSize)
                    {
                        FileSize = length;
                        ShowModifiedDocumentText = true;
                    }
                }

                // The reported fraction is scaled to a whole percent, rounding up. Example: 0.423
                // becomes 43.
                Progress<float> progressHandler = new Progress<float>(value => Progress = (int)Math.Ceiling(100 * value));
                long size = await pdfDocumentViewModel.Document.CalcSizeAsync(pdfDocumentViewModel.TempDir, cancellationTokenSource.Token, progressHandler, compressionOptions);
                CompressedSize = size;
                // A result no smaller than the baseline is clamped so the reduction reads 0, and
                // it is marked as not worth saving.
                if (CompressedSize >= FileSize)
                {
                    CompressedSize = FileSize;
                    CompressionMakesSense = false;
                    ShowModifiedDocumentText = false;
                }

                CompressDialogState = CompressDialogState.Finished;
                try
                {
                    // Settings are stored only after a successful run; a failure here is logged
                    // and does not undo the Finished state.
                    SettingsHelper.IsCompressImagesEnabled = isCompressImagesEnabled;
                    SettingsHelper.CompressImagesPercentage = compressImagesPercentage;
                    SettingsHelper.IsCompressImagesDpiEnabled = isCompressImagesDpiEnabled;
                    SettingsHelper.CompressImagesDpi = compressImagesDpi;
                }
                catch (Exception ex)
                { 
                    logger.LogError("Save settings failed", ex);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation, for example from closing the dialog, just resets the state without
                // logging or an error dialog.
                CompressDialogState = CompressDialogState.NotStarted;
            }
            catch (Exception ex)
            {
                CompressDialogState = CompressDialogState.NotStarted;
                logger.LogError("CalcSizeAsync", ex);
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                // Closing the dialog may already have disposed the source and nulled it, so this
                // checks for null first.
                if (cancellationTokenSource != null)
                {
                    cancellationTokenSource.Dispose();
                    cancellationTokenSource = null;
                }
            }
        }

        public ICommand SaveAsCommand { get; }

        private async Task SaveAs()
        {
            // The dialog closes before the save starts, so the save UI is not shown behind it.
            RaiseRequestClose(null);
            pdfDocumentViewModel.ReduceFileSize = true;
            pdfDocumentViewModel.ShouldShowReduceFileSizeCheckbox = false;
            try
            {
                pdfDocumentViewModel.CompressionOptions = GetCompressionOptions();
                await new FileSaver((MSWindow)EldaNix.Current.MainWindow).GetSaveTask();
            }
            finally
            {
                // The checkbox and the options are restored even when the save fails or is
                // cancelled, so later saves are not compressed.
                pdfDocumentViewModel.ShouldShowReduceFileSizeCheckbox = true;
                pdfDocumentViewModel.CompressionOptions = default;
            }
        }

        public override void OnDialogClosed()
        {
            // Cancelling stops a running CalcSizeAsync; StartCompression then lands in its
            // OperationCanceledException branch.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
        }
    }
}
