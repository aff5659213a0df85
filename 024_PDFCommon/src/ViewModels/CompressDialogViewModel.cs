/*
 * Drives a dialog that estimates how much smaller the active PDF would get with image compression,
 * and lets the user save a compressed copy. The constructor captures the active document view
 * model and its size on disk. StartCompression first re-measures a modified document without
 * options, then measures it with the chosen options while reporting progress, and writes the
 * options back to SettingsHelper once it has finished. SaveAs closes the dialog and puts the
 * options on the document view model only for the length of the save. The cancellation source is
 * shared between StartCompression and OnDialogClosed, so closing the dialog cancels a running
 * estimate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using MiraLor;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.Localization;
using PDF;
using PDFCommon.Utils;

namespace PDFCommon.ViewModels;

internal class CompressDialogViewModel : DialogAware
{
    private readonly ILogger logger;
    private readonly IHttpFileTransfer fileTransfer;
    /// <summary>
    /// Order matters: CompressImagesDpi is an index into this list, not a DPI value, so 0 selects
    /// 300 and 4 selects 72.
    /// </summary>
    private readonly List<int> selectableDpiList = new() { 300, 240, 150, 96, 72 };

    private readonly PdfDocumentViewModel pdfDocumentViewModel;

    /// <summary>
    /// Baseline for SizeReduction. It starts as the file size on disk and may grow to the measured
    /// size of a modified document.
    /// </summary>
    private long fileSize;

    private CompressDialogState compressDialogState;

    private int progress;

    private long compressedSize;

    /// <summary>
    /// Starts true and is cleared only when an estimate turns out no smaller than the baseline;
    /// nothing here sets it back to true.
    /// </summary>
    private bool compressionMakesSense = true;

    private bool showModifiedDocumentText;

    /// <summary>
    /// The four option fields start from SettingsHelper values, which StartCompression writes back
    /// after a finished estimate.
    /// </summary>
    private bool isCompressImagesEnabled = SettingsHelper.IsCompressImagesEnabled;

    private int compressImagesPercentage = SettingsHelper.CompressImagesPercentage;

    private bool isCompressImagesDpiEnabled = SettingsHelper.IsCompressImagesDpiEnabled;

    private int compressImagesDpi = SettingsHelper.CompressImagesDpi;

    private CancellationTokenSource cancellationTokenSource;

    public CompressDialogViewModel(ILogger logger, IHttpFileTransfer fileTransfer)
    {
        this.logger = logger;
        this.fileTransfer = fileTransfer;
        pdfDocumentViewModel = PDFApplication.ActivePdfDocumentViewModel;

        // Each lookup is wrapped on its own, so a failure leaves only that value unset (FileName
        // null, sizes 0) and the dialog still opens.
        try
        {
            FileName = pdfDocumentViewModel.CurrentFile.FileName;
        }
        catch (Exception ex)
        {
            logger.LogError("Error initializing FileName", ex);
        }

        try
        {
            fileSize = OriginalFileSize = new FileInfo(pdfDocumentViewModel.LocalFilePath).Length;
        }
        catch (Exception ex2)
        {
            logger.LogError("Error initializing OriginalFileSize", ex2);
        }

        // The commands start the async methods without awaiting them and hand the resulting tasks
        // to Forget together with the logger.
        SaveAsCommand = new DelegateCommand(delegate
        {
            SaveAs().Forget(logger);
        });
        StartCompressionCommand = new DelegateCommand(delegate
        {
            StartCompression().Forget(logger);
        });
    }

    public string FileName { get; }

    public long OriginalFileSize { get; }

    public List<int> SelectableDpiList => selectableDpiList;

    public long FileSize
    {
        get
        {
            return fileSize;
        }
        private set
        {
            SetProperty(ref fileSize, value, "FileSize");
        }
    }

    public CompressDialogState CompressDialogState
    {
        get
        {
            return compressDialogState;
        }
        private set
        {
            SetProperty(ref compressDialogState, value, "CompressDialogState");
        }
    }

    public int Progress
    {
        get
        {
            return progress;
        }
        private set
        {
            SetProperty(ref progress, value, "Progress");
        }
    }

    public long CompressedSize
    {
        get
        {
            return compressedSize;
        }
        private set
        {
            // SizeReduction depends on this value, so its change notification is raised only when
            // the stored size actually changes.
            if (SetProperty(ref compressedSize, value, "CompressedSize"))
            {
                RaisePropertyChanged("SizeReduction");
            }
        }
    }

    /// <summary>
    /// Percentage saved relative to FileSize. With FileSize 2000000 and CompressedSize 1500000 this
    /// is 100 - 75 = 25; when the estimate is clamped to FileSize it is 0.
    /// </summary>
    public double SizeReduction => 100.0 - 100.0 * (double)CompressedSize / (double)FileSize;

    public bool ShowModifiedDocumentText
    {
        get
        {
            return showModifiedDocumentText;
        }
        private set
        {
            SetProperty(ref showModifiedDocumentText, value, "ShowModifiedDocumentText");
        }
    }

    public bool CompressionMakesSense
    {
        get
        {
            return compressionMakesSense;
        }
        private set
        {
            SetProperty(ref compressionMakesSense, value, "CompressionMakesSense");
        }
    }

    public bool IsCompressImagesEnabled
    {
        get
        {
            return isCompressImagesEnabled;
        }
        set
        {
            SetProperty(ref isCompressImagesEnabled, value, "IsCompressImagesEnabled");
        }
    }

    public int CompressImagesPercentage
    {
        get
        {
            return compressImagesPercentage;
        }
        set
        {
            SetProperty(ref compressImagesPercentage, value, "CompressImagesPercentage");
        }
    }

    public bool IsCompressImagesDpiEnabled
    {
        get
        {
            return isCompressImagesDpiEnabled;
        }
        set
        {
            SetProperty(ref isCompressImagesDpiEnabled, value, "IsCompressImagesDpiEnabled");
        }
    }

    public int CompressImagesDpi
    {
        get
        {
            return compressImagesDpi;
        }
        set
        {
            SetProperty(ref compressImagesDpi, value, "CompressImagesDpi");
        }
    }

    /// <summary>
    /// Starts from the default struct, so a disabled option leaves its field at the default.
    /// JpegQuality is the inverse of the slider: a percentage of 30 gives quality 70.
    /// </summary>
    private PDF.CompressionOptions GetCompressionOptions()
    {
        PDF.CompressionOptions result = default(PDF.CompressionOptions);
        if (IsCompressImagesEnabled)
        {
            result.JpegQuality = 100 - CompressImagesPercentage;
        }

        if (IsCompressImagesDpiEnabled)
        {
            result.MaxImageDPI = DpiSelectionToFloat(CompressImagesDpi);
        }

        return result;
    }

    /// <summary>
    /// Looks up the DPI by index, so index 2 gives 150. An index outside 0..4 makes the list
    /// indexer throw.
    /// </summary>
    private double? DpiSelectionToFloat(int compressImagesDpi)
    {
        return selectableDpiList[compressImagesDpi];
    }

    public ICommand StartCompressionCommand { get; }

    private async Task StartCompression()
    {
        // Set before any await so the view switches to its in-progress state at once.
        CompressDialogState = CompressDialogState.InProgress;
        // A new source is created for each run, and OnDialogClosed cancels whichever one is
        // current.
        cancellationTokenSource = new CancellationTokenSource();
        try
        {
            PDF.CompressionOptions compressionOptions = GetCompressionOptions();
            // A modified document is first measured without options. If that size exceeds the size
            // on disk, it becomes the baseline so the reduction is judged against the modified
            // content, and the modified-document note is shown.
            if (pdfDocumentViewModel.IsModified)
            {
                long length = await pdfDocumentViewModel.Document.CalcSizeAsync(pdfDocumentViewModel.TempDir, cancellationTokenSource.Token, null, null);
                if (length > FileSize)
                {
                    FileSize = length;
                    ShowModifiedDocumentText = true;
                }
            }

            // Progress<T> posts its callbacks to the context captured here. A reported fraction of
            // 0.421 is shown as 43 because it is rounded up.
            Progress<float> progress = new Progress<float>(delegate(float value)
            {
                Progress = (int)Math.Ceiling(100f * value);
            });
            long size = await pdfDocumentViewModel.Document.CalcSizeAsync(pdfDocumentViewModel.TempDir, cancellationTokenSource.Token, progress, compressionOptions);
            CompressedSize = size;
            // An estimate no smaller than the baseline is clamped to it, so SizeReduction shows 0
            // rather than a negative value, and the modified-document note is hidden.
            if (CompressedSize >= FileSize)
            {
                CompressedSize = FileSize;
                CompressionMakesSense = false;
                ShowModifiedDocumentText = false;
            }

            CompressDialogState = CompressDialogState.Finished;
            // Saving the settings is guarded on its own, so a failure here is only logged and the
            // outer catch does not reset the finished state.
            try
            {
                SettingsHelper.IsCompressImagesEnabled = isCompressImagesEnabled;
                SettingsHelper.CompressImagesPercentage = CompressImagesPercentage;
                SettingsHelper.IsCompressImagesDpiEnabled = isCompressImagesDpiEnabled;
                SettingsHelper.CompressImagesDpi = compressImagesDpi;
            }
            catch (Exception exception)
            {
                logger.LogError("Save settings failed", exception);
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation, for example from OnDialogClosed, quietly returns to the start state.
            // Other errors also reset the state, but they are logged and reported.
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
            // The null check is needed because OnDialogClosed may already have disposed the source
            // and cleared the field.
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
        // The dialog closes before the save starts. The finally block shows the reduce-file-size
        // checkbox again and restores default options even when the save fails.
        RaiseRequestClose();
        pdfDocumentViewModel.ReduceFileSize = true;
        pdfDocumentViewModel.ShouldShowReduceFileSizeCheckbox = false;
        try
        {
            pdfDocumentViewModel.CompressionOptions = GetCompressionOptions();
            FileSaver fileSaver = new FileSaver((MSWindow)(((Application)EldaNix.Current).MainWindow), fileTransfer);
            await fileSaver.GetSaveTask();
        }
        finally
        {
            pdfDocumentViewModel.ShouldShowReduceFileSizeCheckbox = true;
            pdfDocumentViewModel.CompressionOptions = default(PDF.CompressionOptions);
        }
    }

    public override void OnDialogClosed()
    {
        // Cancels a running estimate. Disposing here means the finally block in StartCompression
        // finds the field null and skips its own dispose.
        if (cancellationTokenSource != null)
        {
            cancellationTokenSource.Cancel();
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
        }
    }
}
