/*
 * Prints the active PDF document: it holds the print options (page scaling, custom scale,
 * orientation, print-as-image), and PrintCore turns them plus the printer ticket into an
 * XpsEncoder, exports the selected pages to a temporary XPS file and sends that file to the
 * printer queue. Export, printing and cleanup are chained through one TaskCompletionSource whose
 * continuations run on the synchronization context that called PrintCore. Document, file name,
 * temp folder and progress display are all read from or written to
 * PDFApplication.ActivePdfDocumentViewModel. Orientation indexes 0, 1 and 2 mean automatic,
 * portrait and landscape, matching the order of the orientation combo box items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Globalization;

using MiraLor;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.MSValidation;
using OfficeSuite.Localization;
using PDF.Controls.Converters;

using PDFCommon.Controls;
using PDFCommon.Utils;
using MiraLor.BrivoVia;

namespace PDFCommon.ViewModels
{
    class PdfPrintViewModel : FileMenuPrintViewModel
    {
        /// <summary>
        /// Upper bound for the resolution taken from the print ticket; for example, a 600 DPI
        /// ticket value is lowered to 300 before encoding.
        /// </summary>
        static readonly int MaxSupportedDpi = 300;

        #region Constants

        /// <summary>
        /// Custom scale is a percentage accepted in the range 1 to 1000 inclusive; 100 is the
        /// default and maps to a scaling factor of 1.0 in PrintCore.
        /// </summary>
        private const double PdfMinimumCustomScale = 1.0;
        private const double PdfMaximumCustomScale = 1000.0;
        private const double PdfDefaultCustomScale = 100.0;

        #endregion

        #region Members

        private bool mPrintAsImage;
        private PDF.XpsPageScalingMode mPagesScalingMode = PDF.XpsPageScalingMode.Fit;

        private double mCustomScale = PdfDefaultCustomScale;
        /// <summary>
        /// Kept equal to mCustomScale only when set through CustomScalePreview; setting CustomScale
        /// directly leaves this value unchanged.
        /// </summary>
        private double mCustomScalePreview = PdfDefaultCustomScale;

        #endregion

        #region Constructor

        public PdfPrintViewModel(MiraLor.AppMode.IApplicationModeViewModel applicationMode) : base(applicationMode)
        {
            // PaperSize is computed from PageSize, so a PageSize change notification is re-raised
            // as a PaperSize notification to keep bindings current.
            PropertyChanged += OnPaperSizeChanged;

            // MainModel is read live from the application, so each activation re-raises it to
            // rebind to whichever document is active now.
            Activated += PdfPrintViewModel_Activated;
        }

        private void OnPaperSizeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "PageSize")
            {
                return;
            }

            NotifyPropertyChanged("PaperSize");
        }

        #endregion

        #region Propeties
        public PdfDocumentViewModel MainModel => PDFApplication.ActivePdfDocumentViewModel;

        //we have to return page size in inches
        public Size PaperSize
        {
            get
            {
                // Without a page size the getter falls back to 8.5 by 11.
                var ps = this.PageSize;
                if (ps != null)
                    return new Size((double)ps.Width, (double)ps.Height);
                return new Size(8.5, 11);
            }
        }

        public PDF.XpsPageScalingMode PagesScalingMode
        {
            get { return mPagesScalingMode; }
            set
            {
                // Equal values return early, so no redundant notification is raised.
                if (mPagesScalingMode == value) return;
                mPagesScalingMode = value;
                NotifyPropertyChanged("PagesScalingMode");
            }
        }

        /// <summary>
        /// Contains the preview value
        /// </summary>
        public double CustomScalePreview
        {
            get { return mCustomScalePreview; }
            set
            {
                // No notification is raised for the preview itself; only the CustomScale setter
                // below notifies.
                mCustomScalePreview = value;
                CustomScale = value;
            }
        }

        public double CustomScale
        {
            get { return mCustomScale; }
            set
            {
                // No range check happens here; the 1 to 1000 bounds are enforced by
                // ValidateCustomScale.
                mCustomScale = value;
                NotifyPropertyChanged("CustomScale");
            }
        }

        public bool PrintAsImage
        {
            get { return mPrintAsImage; }
            set
            {
                mPrintAsImage = value;
                NotifyPropertyChanged("PrintAsImage");
            }
        }

        public ValidationDelegate ValidateCustomScale => ValidateCustomScaleFunc;

        public Action<string> OnCustomScaleFocusLossError
        {
            get
            {
                // A new delegate is built on each get; when the scale box loses focus with an
                // error, the scale is reset to 100 and the property name passed in is ignored.
                return new Action<string>(propertyName =>
                {
                    CustomScale = PdfDefaultCustomScale;
                });
            }
        }
        #endregion

        public override Task PrintCore()
        {
            base.PrintCore();

            var filename = Path.GetFileNameWithoutExtension(
                    PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FileName);

            string shortFilename = filename;
            // Names longer than 20 characters are cut to their first 20 for the temp file, e.g. a
            // 25-character name keeps only 20.
            if (shortFilename.Length > 20)
            {
                shortFilename = shortFilename.Substring(0, 20);
            }

            string path = PDFApplication.ActivePdfDocumentViewModel.TempDir +
                          $"\\{shortFilename}.xps";

            try
            {
                // Removes a leftover file from an earlier print; if that fails, the error message
                // is shown and null is returned instead of a task.
                File.Delete(path);
            }
            catch (Exception)
            {
                ShowPrintFailedMessage();
                return null;
            }

            // Each range is clamped to the document page count; with 12 pages, a range of 3 to
            // 5000 becomes 3 to 12.
            var printWhatPages = GetPrintWhatPages();
            //in E-Book from PDF scenario there is defined max value PageTo with value like 5000
            //this is not good so replace this value with the last page of the PDF
            for (int i = 0; i < printWhatPages.Count; i++)
            {
                var pageRange = printWhatPages[i];

                if (pageRange.PageFrom > GetTotalPagesCount) { pageRange.PageFrom = GetTotalPagesCount; }
                if (pageRange.PageTo > GetTotalPagesCount) pageRange.PageTo = GetTotalPagesCount;

                // Stores the adjusted range back into the list so the clamped values are what the
                // export uses.
                printWhatPages[i] = pageRange;
            }
            // The queue is captured now because it is used later inside the export continuation.
            var printQueue = PrinterQueue;

            PrintTicket ticket;
            try
            {
                // Both a null ticket and an exception while building it abort printing with the
                // failure message.
                var attr = UpdatedPrintTicket;
                if (attr == null)
                {
                    ShowPrintFailedMessage();
                    return null;
                }
                ticket = attr;
            }
            catch (Exception)
            {
                ShowPrintFailedMessage();
                return null;
            }

            var encoder = new XpsEncoder();

            // set watermark settings for free version
	        if (!BrivoVia.Instance.ApplicationMode.IsPremium)
	        {
                // Watermark settings are copied only when the application mode is not premium.
                encoder.WatermarkText = WatermarkView.WatermarkText;
                encoder.WatermarkFont = WatermarkView.WatermarkFont;
                encoder.WatermarkOpacity = WatermarkView.WatermarkOpacity;
                encoder.WatermarkIcon = WatermarkView.WatermarkIcon;
            }
            encoder.ForseRasterization = PrintAsImage;
            encoder.PageScalingMode = PagesScalingMode;
            encoder.PageOrientation = ConvertIndexToPageOrientation((int)Orientation);
            // The percentage becomes a factor, e.g. 150 gives 1.5.
            encoder.PageScalingFactor = (CustomScale / PdfDefaultCustomScale);
            encoder.PageMediaSize = UpdatedPrintTicket.PageMediaSize;
            // Hard margins arrive in twips; dividing by 1440 gives inches and multiplying by 96
            // gives WPF units, so 360 twips becomes 24.
            encoder.PageHardMargins = new Thickness((PrinterPageHardMarginTw.Left / 1440.0) * 96,
                (PrinterPageHardMarginTw.Top / 1440.0) * 96,
                (PrinterPageHardMarginTw.Right / 1440.0) * 96,
                (PrinterPageHardMarginTw.Bottom / 1440.0) * 96);

            // Each axis is taken from the ticket only when present and capped independently; an
            // absent axis keeps the encoder default.
            if (ticket.PageResolution != null)
            {
                if (ticket.PageResolution.X.HasValue)
                {
                    encoder.HorizontalDpi = ticket.PageResolution.X.Value;
                    if (encoder.HorizontalDpi > MaxSupportedDpi)
                    {
                        encoder.HorizontalDpi = MaxSupportedDpi;
                    }
                }
                if (ticket.PageResolution.Y.HasValue)
                {
                    encoder.VerticalDpi = ticket.PageResolution.Y.Value;
                    if (encoder.VerticalDpi > MaxSupportedDpi)
                    {
                        encoder.VerticalDpi = MaxSupportedDpi;
                    }
                }
            }
            // Automatic and any unmapped value clear the ticket orientation so it is left
            // unspecified; portrait and landscape are set explicitly.
            switch (ConvertIndexToPageOrientation((int)Orientation))
            {
                default:
                case PDF.XpsPageOrientation.Automatic:
                    ticket.PageOrientation = null;
                    break;
                case PDF.XpsPageOrientation.Portrait:
                    ticket.PageOrientation = System.Printing.PageOrientation.Portrait;
                    break;
                case PDF.XpsPageOrientation.Landscape:
                    ticket.PageOrientation = System.Printing.PageOrientation.Landscape;
                    break;
            }

            var maxPrintingDPIWithoutRasterization = 150;
            // The document counts as secured when its permissions lack the PrintHighQuality bit.
            bool isDocumentSecured = ((long)PDFApplication.ActivePdfDocumentViewModel.Document.Permissions &
                           (long)PDF.Controls.Permissions.PrintHighQuality) == 0;
            if (isDocumentSecured)
            {
                // For secured documents, a resolution above 150 on either axis forces
                // rasterization and caps each axis over 150; 300 by 300 becomes rasterized output
                // at 150 by 150.
                if (encoder.HorizontalDpi > maxPrintingDPIWithoutRasterization ||
                    encoder.VerticalDpi > maxPrintingDPIWithoutRasterization)
                {
                    encoder.ForseRasterization = true;
                    if (encoder.HorizontalDpi > maxPrintingDPIWithoutRasterization)
                    {
                        encoder.HorizontalDpi = maxPrintingDPIWithoutRasterization;
                    }
                    if (encoder.VerticalDpi > maxPrintingDPIWithoutRasterization)
                    {
                        encoder.VerticalDpi = maxPrintingDPIWithoutRasterization;
                    }
                }
            }

            // The export and print steps complete this source, so the caller sees a single task
            // for the whole chain.
            var tcs = new TaskCompletionSource<bool>();

            // Runs after success, fault or cancellation: the temp file is deleted with errors
            // ignored, and only a fault shows the failure message.
            // TaskScheduler.FromCurrentSynchronizationContext needs a current synchronization
            // context, so PrintCore has to be called where one exists.
            var printTask = tcs.Task.ContinueWith(t =>
            {
                try
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                }
                catch (Exception)
                { }

                if (t.IsFaulted)
                {
                    ShowPrintFailedMessage();
                    return;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

            // The continuation is an async lambda and its own task is not awaited; the outcome
            // reaches the caller only through tcs.
            PDFApplication.ActivePdfDocumentViewModel.ExportToXpsAsync(encoder, printWhatPages, path)
                .ContinueWith(async t =>
                {
                    // Export faults and cancellations are forwarded to tcs and printing is
                    // skipped.
                    if (t.IsFaulted)
                    {
                        tcs.SetException(t.Exception);
                        return;
                    }
                    else if (t.IsCanceled)
                    {
                        tcs.SetCanceled();
                        return;
                    }

                    Task operation = null;

                    // Progress arrives as a fraction and is shown as a percentage, e.g. 0.42
                    // becomes 42.
                    var progress = new Progress<float>(value => PDFApplication.ActivePdfDocumentViewModel.OperationProgress = (value) * 100f);

                    try
                    {
                        // Exceptions thrown while starting the print are forwarded to tcs.
                        operation = PrintViaXpsDocumentWriter(path, printQueue, ticket, progress, filename);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                        return;
                    }

                    // Status text and progress bar are shown while printing and are hidden again
                    // in the continuation below, whatever the outcome.
                    PDFApplication.ActivePdfDocumentViewModel.OperationState = GetPrintStatusText();
                    PDFApplication.ActivePdfDocumentViewModel.OperationProgressVisibility = Visibility.Visible;

                    await operation.ContinueWith(t2 =>
                    {
                        PDFApplication.ActivePdfDocumentViewModel.OperationState = null;
                        PDFApplication.ActivePdfDocumentViewModel.OperationProgressVisibility = Visibility.Collapsed;
                        if (t2.IsFaulted)
                        {
                            tcs.SetException(t2.Exception);
                            return;
                        }
                        else if (t2.IsCanceled)
                        {
                            tcs.SetCanceled();
                            return;
                        }

                        // Success completes tcs, which triggers the cleanup continuation.
                        tcs.SetResult(true);
                    });
                }, TaskScheduler.FromCurrentSynchronizationContext());

            return printTask;
        }

        protected override List<PageRange> ParseCustomPages(string customPages)
        {
            // Custom ranges are parsed by the base class first, then normalized by
            // PdfPageNumberParser.
            return PdfPageNumberParser.GetNormalizedCustomRanges(base.ParseCustomPages(customPages));
        }

        protected override BindingList<FileMenuComboBoxItem> CreateOrientationComboBoxItems()
        {
            // The item order sets the indexes that ConvertIndexToPageOrientation reads: 0
            // automatic, 1 portrait, 2 landscape.
            return new BindingList<FileMenuComboBoxItem>()
            {
                CreateFileMenuComboBoxItem("miLayoutMenuAuto",  string.Empty, "LayoutMenuAuto"),
                CreateFileMenuComboBoxItem("miLayoutMenuPortrait", string.Empty, "LayoutMenuPortrait"),
                CreateFileMenuComboBoxItem("miLayoutMenuLandscape", string.Empty, "LayoutMenuLandscape")
            };
        }

        #region Protected

        /// <summary>
        /// The document view model's page number is offset by one here, so 0 there becomes 1.
        /// </summary>
        protected override int CurrentPage => MainModel.CurrentPage + 1;

        #endregion



        #region Commands

        /// <summary>
        /// A new command is created on each get; it pushes a text box value into its binding
        /// source.
        /// </summary>
        public ICommand SetCustomScaleCommand => new DelegateCommand(OnSetCustomScale);

        #endregion Commands

        /// <summary>
        /// An index outside 0 to 2 falls back to Automatic.
        /// </summary>
        public static PDF.XpsPageOrientation ConvertIndexToPageOrientation(int idx)
        {
            var orientation = PDF.XpsPageOrientation.Automatic;
            switch (idx)
            {
                case 0:
                    orientation = PDF.XpsPageOrientation.Automatic;
                    break;
                case 1:
                    orientation = PDF.XpsPageOrientation.Portrait;
                    break;
                case 2:
                    orientation = PDF.XpsPageOrientation.Landscape;
                    break;
            }
            return orientation;
        }

        protected override void InitOrientation()
        {
            try
            {
                // Any exception while reading the document orientation falls back to the default
                // document orientation.
                Orientation = IsLandscapeOriented ? (int)MSPrinterOrientation.Landscape : (int)MSPrinterOrientation.Portrait;
            }
            catch
            {
                Orientation = GetDefaultDocumentOrientation;
            }
        }

        /// <summary>
        /// Only Portrait and Landscape map directly; any other ticket value, including null, maps
        /// to Auto.
        /// </summary>
        protected override int? GetOrientationFromTicket(PrintTicket ticket)
        {
            switch (ticket.PageOrientation)
            {
                case PageOrientation.Portrait:
                    return (int) MSPrinterOrientation.Portrait;
                case PageOrientation.Landscape:
                    return (int) MSPrinterOrientation.Landscape;
            }
            return (int) MSPrinterOrientation.Auto;
        }

        /// <summary>
        /// Only portrait and landscape produce a value; Auto and anything else return null, leaving
        /// orientation unset.
        /// </summary>
        protected override PageOrientation? ConvertOrientationToPageOrientation()
        {
            switch (Orientation)
            {
                case (int) MSPrinterOrientation.Portrait:
                    return PageOrientation.Portrait;
                case (int) MSPrinterOrientation.Landscape:
                    return PageOrientation.Landscape;
            }
            return null;
        }

        /// <summary>
        /// The parameter is cast to TextBox and its text is written through the binding, which runs
        /// the binding's validation before the source is updated.
        /// </summary>
        private void OnSetCustomScale(object textBox)
        {
            (textBox as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void PdfPrintViewModel_Activated(object sender, EventArgs e)
        {
            RaisePropertyChanged("MainModel");
        }

        protected override string ParsePageNumber(string pageInput)
        {
            // Base parsing runs first, then the PDF-specific parser handles the result.
            pageInput = base.ParsePageNumber(pageInput);
            return PdfPageNumberParser.ParsePageNumber(pageInput);
        }

        void ShowPrintFailedMessage()
        {
            // Shown on each failure path of PrintCore: the stale-file delete, the ticket, and a
            // faulted export or print.
            GaldeTix.Show(LocalizersRegistry.Localize("PrintDocumentFailed"),
                    LocalizersRegistry.Localize("ErrorTitle"),
                    GaldeTixButton.OK, GaldeTixImage.Warning, null);
        }

        /// <summary>
        /// Used to clamp requested page ranges in PrintCore.
        /// </summary>
        protected override int GetTotalPagesCount => PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count;

        //------------------------------------------------------------------
        //                    Custom scale validations
        // -----------------------------------------------------------------
        private System.Windows.Controls.ValidationResult ValidateCustomScaleFunc(object value, CultureInfo cultureInfo)
        {
            // Null or whitespace-only input fails with the empty-value message before any parsing.
            string valueToVal = value as string;
            if (valueToVal == null || valueToVal.Trim().Length < 1)
            {
                return new System.Windows.Controls.ValidationResult(
                    false, LocalizersRegistry.Localize("Validation_CommonNumericEmptyValueDefault"));
            }

            Double valNumber;
            try
            {
                // Text is parsed with ZoomPercentageConverter; any conversion failure returns the
                // same out-of-range message as a bad number.
                ZoomPercentageConverter converter = new ZoomPercentageConverter();
                valNumber = (double)converter.ConvertBack(valueToVal, typeof(Double), null, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return new System.Windows.Controls.ValidationResult(false,
                    string.Format(LocalizersRegistry.Localize("PrintCustomScaleOutOfRangeError"),
                        PdfMinimumCustomScale, PdfMaximumCustomScale));
            }

            // Bounds are inclusive, so 1 and 1000 pass while a value converting to 1500 fails.
            if (valNumber < PdfMinimumCustomScale || valNumber > PdfMaximumCustomScale)
            {
                return new System.Windows.Controls.ValidationResult(false,
                    string.Format(LocalizersRegistry.Localize("PrintCustomScaleOutOfRangeError"),
                        PdfMinimumCustomScale, PdfMaximumCustomScale));
            }

            return new System.Windows.Controls.ValidationResult(true, string.Empty);
        }
    }
}
