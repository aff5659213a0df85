/*
 * Prints the active PDF by rendering the chosen pages into a temporary XPS file and spooling it to
 * the selected printer, and holds the print-panel settings for orientation, scaling, custom scale
 * and rasterization. PrintCore reads these settings, clamps page ranges and resolution, and
 * applies watermark and permission limits. It then chains an asynchronous export, the spooling
 * task and a final continuation that deletes the temporary file. Orientation combo items are built
 * in the order Auto, Portrait, Landscape, which ConvertIndexToPageOrientation decodes by index,
 * and custom scale text is checked by ValidateCustomScaleFunc before it reaches CustomScale.
 */
namespace PDFApp.ViewModels
{
    using MiraLor;
    using MiraLor.BrivoVia;
    using MiraLor.Utils;
    using OfficeSuite.Localization;
    using PDF;
    using PDF.Controls.Converters;
    using PDFApp.Controls;
    using PDFApp.Utils;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// View-model object for print pdf files.
    /// </summary>
    internal class PdfPrintViewModel : FileMenuPrintViewModel
    {
        /// <summary>
        /// Custom scale bounds in percent; the default of 100 is also the divisor that turns a
        /// percentage into the encoder's scaling factor.
        /// </summary>
        private const double PdfMinimumCustomScale = 1;
        private const double PdfMaximumCustomScale = 1000;
        private const double PdfDefaultCustomScale = 100;

        /// <summary>
        /// The maximum supported printing resolution
        /// </summary>
        private static readonly int MaxSupportedDpi = 300;

        /// <summary>
        /// The pages scaling mode
        /// </summary>
        private XpsPageScalingMode mPagesScalingMode;

        /// <summary>
        /// Flag indicating if document should be printed as image
        /// </summary>
        private bool mPrintAsImage;

        /// <summary>
        /// The custom scale value
        /// </summary>
        private double mCustomScale = PdfDefaultCustomScale;

        /// <summary>
        /// The custom scale value for preview
        /// </summary>
        private double mCustomScalePreview = PdfDefaultCustomScale;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPrintViewModel"/> class.
        /// </summary>
        public PdfPrintViewModel()
        {
            // Listens to its own change events so that a PageSize change can be relayed as
            // PaperSize.
            this.PropertyChanged += this.OnPaperSizeChanged;
            this.mPagesScalingMode = XpsPageScalingMode.ShrinkToPageBounds;
            // Activation resets a custom page selection; see PdfPrintViewModel_Activated.
            this.Activated += this.PdfPrintViewModel_Activated;
        }

        /// <summary>
        /// Called when on paper size changed
        /// </summary>
        private void OnPaperSizeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "PageSize")
            {
                return;
            }

            // PaperSize is computed from PageSize, so bindings to it refresh only through this
            // forwarded notification.
            this.NotifyPropertyChanged("PaperSize");
        }

        /// <summary>
        /// Performs actual printing.
        /// </summary>
        public override Task PrintCore()
        {
            string filename = Path.GetFileNameWithoutExtension(App.ActivePdfDocumentViewModel.CurrentFile.FileName);
            // Names longer than 20 characters are cut, e.g. "AnnualFinancialSummaryReport" becomes
            // "AnnualFinancialSumma", and the XPS file gets that name with .xps in the document's
            // temp directory.
            string resultName = filename;
            if (resultName.Length > 20)
            {
                resultName = resultName.Substring(0, 20);
            }

            var printDocumentPath = App.ActivePdfDocumentViewModel.TempDir + "\\" + resultName + ".xps";
            try
            {
                // Removes a leftover file from an earlier print; if deletion throws, the user is
                // warned and null is returned instead of a task, so callers must handle a null
                // result.
                File.Delete(printDocumentPath);
            }
            catch (Exception ex)
            {
                GaldeTix.Show(
                    LocalizersRegistry.Localize("PrintDocumentFailed"),
                    LocalizersRegistry.Localize("ErrorTitle"),
                    GaldeTixButton.OK,
                    GaldeTixImage.Warning);
                return null;
            }

            List<PageRange> pageRanges = null;
            try
            {
                // Any parsing exception leaves pageRanges null, which the next check reports as an
                // invalid range.
                pageRanges = this.GetPrintWhatPages();
            }
            catch (Exception ex)
            {
            }

            if (pageRanges == null || pageRanges.Count == 0)
            {
                GaldeTix.Show(LocalizersRegistry.Localize("InvalidPageRangeMessage"));
                return null;
            }

            for (int i = 0; i < pageRanges.Count; i++)
            {
                PageRange pageRange = pageRanges[i];
                // Range bounds beyond the document are clamped to the last page, e.g. 10-15 in a
                // 12-page document becomes 10-12.
                if (pageRange.PageFrom > this.GetTotalPagesCount)
                {
                    pageRange.PageFrom = this.GetTotalPagesCount;
                }

                if (pageRange.PageTo > this.GetTotalPagesCount)
                {
                    pageRange.PageTo = this.GetTotalPagesCount;
                }

                // The adjusted range is written back into the list so the clamped values are what
                // the export receives.
                pageRanges[i] = pageRange;
            }

            PrintQueue printQueue = this.PrinterQueue;
            PrintTicket ticket = this.UpdatedPrintTicket;
            var encoder = new XpsEncoder();

            // Outside premium or trial mode the printed pages carry the watermark text and font.
            if (!MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
            {
                encoder.Watermark = WatermarkView.WatermarkText;
                encoder.WatermarkFont = WatermarkView.WatermarkFont;
            }

            encoder.ForseRasterization = this.PrintAsImage;
            encoder.PageScalingMode = this.PagesScalingMode;
            encoder.PageOrientation = ConvertIndexToPageOrientation(this.Orientation.Value);
            // Percent becomes a factor: a custom scale of 150 gives 1.5.
            encoder.PageScalingFactor = this.mCustomScale / PdfPrintViewModel.PdfDefaultCustomScale;
            encoder.PageMediaSize = this.UpdatedPrintTicket.PageMediaSize;

            // Printer resolution is copied per axis and capped at 300, e.g. a 600x600 ticket
            // renders at 300x300; an axis without a value keeps the encoder's own setting.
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

            // The same orientation is written into the print ticket; Auto clears it so the ticket
            // carries no orientation.
            switch (ConvertIndexToPageOrientation(this.Orientation.Value))
            {
                case XpsPageOrientation.Auto:
                    ticket.PageOrientation = null;
                    break;
                case XpsPageOrientation.Portrait:
                    ticket.PageOrientation = PageOrientation.Portrait;
                    break;
                case XpsPageOrientation.Landscape:
                    ticket.PageOrientation = PageOrientation.Landscape;
                    break;
            }

            const int FreeVersionMaxDpi = 150;
            // When the document lacks the Print permission flag, any axis above 150 DPI forces
            // rasterized output and is cut to 150, e.g. 300x300 becomes a 150x150 image.
            if ((App.ActivePdfDocumentViewModel.Document.Permissions & PdfPermissions.Print) == 0)
            {
                // Document is printable with limitation, restrict DPI.
                if (encoder.HorizontalDpi > FreeVersionMaxDpi || encoder.VerticalDpi > FreeVersionMaxDpi)
                {
                    encoder.ForseRasterization = true;
                    if (encoder.HorizontalDpi > FreeVersionMaxDpi)
                    {
                        encoder.HorizontalDpi = FreeVersionMaxDpi;
                    }

                    if (encoder.VerticalDpi > FreeVersionMaxDpi)
                    {
                        encoder.VerticalDpi = FreeVersionMaxDpi;
                    }
                }
            }

            // Gathers the outcome of export and spooling into a single task so the final
            // continuation sees one combined result.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // The continuations given a scheduler use the current synchronization context, so
            // PrintCore must run on a thread that has one, such as the UI thread, or
            // FromCurrentSynchronizationContext throws.
            App.ActivePdfDocumentViewModel.ExportToXpsAsync(encoder, pageRanges, printDocumentPath)
                .ContinueWith(
                    (t) =>
                    {
                        if (t.IsFaulted)
                        {
                            tcs.SetException(t.Exception);
                        }
                        else if (t.IsCanceled)
                        {
                            tcs.SetCanceled();
                        }
                        else
                        {
                            Task printTask = null;
                            // Reported progress is multiplied by 100 for display, e.g. 0.25 shows
                            // as 25.
                            var progress = new Progress<float>(value =>
                            {
                                App.ActivePdfDocumentViewModel.OperationProgress = value * 100;
                            });
                            try
                            {
                                printTask = this.PrintViaXpsDocumentWriter(printDocumentPath, printQueue, ticket, progress, filename);
                            }
                            catch (Exception ex)
                            {
                                // A synchronous failure while starting the print is routed into
                                // tcs, and the spooling status is never shown.
                                tcs.SetException(ex);
                                return;
                            }

                            App.ActivePdfDocumentViewModel.OperationState = LocalizersRegistry.Localize("SpoolingStatusText");
                            App.ActivePdfDocumentViewModel.OperationProgressVisibility = Visibility.Visible;
                            printTask.ContinueWith((t2) =>
                            {
                                // Status text and progress bar are cleared whatever the spooling
                                // outcome.
                                App.ActivePdfDocumentViewModel.OperationState = null;
                                App.ActivePdfDocumentViewModel.OperationProgressVisibility = Visibility.Collapsed;
                                if (t2.IsFaulted)
                                {
                                    tcs.SetException(t2.Exception);
                                }
                                else if (t2.IsCanceled)
                                {
                                    tcs.SetCanceled();
                                }
                                else
                                {
                                    tcs.SetResult(true);
                                }
                            });
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());

            // The returned task is this cleanup continuation: it deletes the temporary XPS file
            // and shows a warning on failure, so export or print errors reach the user as a
            // message box rather than as a faulted returned task.
            return tcs.Task.ContinueWith(
                    (t) =>
                    {
                        try
                        {
                            File.Delete(printDocumentPath);
                        }
                        catch (Exception ex)
                        {
                        }

                        if (t.IsFaulted)
                        {
                            GaldeTix.Show(
                                LocalizersRegistry.Localize("PrintDocumentFailed"),
                                LocalizersRegistry.Localize("ErrorTitle"),
                                GaldeTixButton.OK,
                                GaldeTixImage.Warning);
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Gets selected paper size in based on "PageSize"
        /// </summary>
        public Size PaperSize
        {
            get
            {
                MiraLor.PrinterPageSizes pageSize = this.PageSize;
                // With no page size selected, an 8.5 by 11 size is returned.
                return pageSize != null
                    ? new Size(pageSize.Width, pageSize.Height)
                    : new Size(8.5, 11);
            }
        }

        /// <summary>
        /// Parses custom page numbers
        /// </summary>
        protected override List<PageRange> ParseCustomPages(string customPages)
        {
            // The base parsing result is passed through PdfPageNumberParser normalization before
            // use.
            return PdfPageNumberParser.GetNormalizedCustomRanges(base.ParseCustomPages(customPages));
        }

        /// <summary>
        /// Creates a list of orientation options
        /// </summary>
        protected override BindingList<FileMenuComboBoxItem> CreateOrientationComboBoxItems()
        {
            // Item order defines the orientation index: 0 Auto, 1 Portrait, 2 Landscape, matching
            // ConvertIndexToPageOrientation; reordering these items breaks that mapping.
            BindingList<FileMenuComboBoxItem> items = new BindingList<FileMenuComboBoxItem>();

            // Auto option
            FileMenuComboBoxItem item = new FileMenuComboBoxItem();
            item.Title = LocalizersRegistry.Localize("miLayoutMenuAuto");
            item.Description = string.Empty;
            item.Image = DpiAwareImageTools.LoadImage("LayoutMenuAuto_large", "png");
            items.Add(item);

            // Portrait option
            item = new FileMenuComboBoxItem();
            item.Title = LocalizersRegistry.Localize("miLayoutMenuPortrait");
            item.Description = string.Empty;
            item.Image = DpiAwareImageTools.LoadImage("LayoutMenuPortrait_large", "png");
            items.Add(item);

            // Landscape option
            item = new FileMenuComboBoxItem();
            item.Title = LocalizersRegistry.Localize("miLayoutMenuLandscape");
            item.Description = string.Empty;
            item.Image = DpiAwareImageTools.LoadImage("LayoutMenuLandscape_large", "png");
            items.Add(item);

            return items;
        }

        /// <summary>
        /// Gets the current page number
        /// </summary>
        protected override int CurrentPage
        {
            get
            {
                // Adds one to the main model's current page, so a value of 0 is reported as page
                // 1.
                return this.MainModel.CurrentPage + 1;
            }
        }

        /// <summary>
        /// Gets or sets pages scaling mode.
        /// </summary>
        public XpsPageScalingMode PagesScalingMode
        {
            get
            {
                return this.mPagesScalingMode;
            }

            set
            {
                // Setting an equal value raises no notification.
                if (this.mPagesScalingMode == value)
                {
                    return;
                }

                this.mPagesScalingMode = value;
                this.NotifyPropertyChanged("PagesScalingMode");
            }
        }

        /// <summary>
        /// Gets or sets custom scale value in percentage.
        /// </summary>
        public double CustomScalePreview
        {
            get
            {
                return this.mCustomScalePreview;
            }

            set
            {
                // Setting the preview value also sets CustomScale, but only CustomScale raises a
                // change notification.
                this.mCustomScalePreview = value;
                this.CustomScale = value;
            }
        }

        /// <summary>
        /// Gets or sets custom scale value in percentage.
        /// </summary>
        public double CustomScale
        {
            get
            {
                return this.mCustomScale;
            }

            set
            {
                // No range check happens here; values are bounded only by ValidateCustomScaleFunc
                // on the bound input.
                this.mCustomScale = value;
                this.NotifyPropertyChanged("CustomScale");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether document should be printed as image.
        /// </summary>
        public bool PrintAsImage
        {
            get
            {
                return this.mPrintAsImage;
            }

            set
            {
                this.mPrintAsImage = value;
                this.NotifyPropertyChanged("PrintAsImage");
            }
        }

        /// <summary>
        /// Gets method for validating printer's custom scale.
        /// </summary>
        public MiraLor.MSValidation.ValidationDelegate ValidateCustomScale
        {
            get
            {
                return this.ValidateCustomScaleFunc;
            }
        }

        /// <summary>
        /// Gets method for reseting invalid value
        /// </summary>
        public Action<string> OnCustomScaleFocusLossError
        {
            get
            {
                // Any focus-loss validation error resets the scale to 100, whatever property name
                // is passed.
                return propertyName => { this.CustomScale = PdfPrintViewModel.PdfDefaultCustomScale; };
            }
        }

        /// <summary>
        /// Gets the number of pages from document
        /// </summary>
        protected override int GetTotalPagesCount
        {
            get
            {
                // This count from the active document is the upper bound PrintCore clamps page
                // ranges to.
                return App.ActivePdfDocumentViewModel.Document.Pages.Count;
            }
        }

        /// <summary>
        /// Gets XpsPageOrientation from current orientation index
        /// </summary>
        public static XpsPageOrientation ConvertIndexToPageOrientation(int idx)
        {
            switch (idx)
            {
                case 1:
                    return XpsPageOrientation.Portrait;
                case 2:
                    return XpsPageOrientation.Landscape;
                // Any other index, including -1 for no selection, maps to Auto.
                default:
                    return XpsPageOrientation.Auto;
            }
        }

        /// <summary>
        /// Parses string as pages numbers
        /// </summary>
        protected override string ParsePageNumber(string pageInput)
        {
            // Base parsing runs first, and its output then goes through the PDF-specific parser.
            pageInput = base.ParsePageNumber(pageInput);
            return PdfPageNumberParser.ParsePageNumber(pageInput);
        }

        /// <summary>
        /// Gets main model object
        /// </summary>
        public PdfDocumentViewModel MainModel
        {
            get { return App.ActivePdfDocumentViewModel; }
        }

        /// <summary>
        /// Gets a command to set custom scale value.
        /// </summary>
        public ICommand SetCustomScaleCommand
        {
            get
            {
                // A new command is created on every read; executing it pushes the TextBox text
                // into its binding source, which runs the validation without waiting for focus to
                // leave.
                return new DelegateCommand(this.OnSetCustomScale);
            }
        }

        /// <summary>
        /// Called when on set custom scale.
        /// </summary>
        private void OnSetCustomScale(object obj)
        {
            (obj as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        /// <summary>
        /// Called when view-model is activated.
        /// </summary>
        private void PdfPrintViewModel_Activated(object sender, EventArgs e)
        {
            // A custom page list from an earlier visit is discarded, and printing returns to all
            // pages whenever the view is activated.
            if (this.PrintWhat == PrintWhatEnum.CustomPages)
            {
                this.PrintCustomPages = string.Empty;
                this.PrintWhat = PrintWhatEnum.AllPages;
            }
        }

        /// <summary>
        /// Gets validation result from the current custom scale value.
        /// </summary>
        private System.Windows.Controls.ValidationResult ValidateCustomScaleFunc(object value, CultureInfo cultureInfo)
        {
            string s = value as string;
            // Null, non-string or whitespace-only input fails with the empty-value message.
            if (s == null || s.Trim().Length < 1)
            {
                return new System.Windows.Controls.ValidationResult(false, LocalizersRegistry.Localize("Validation_CommonNumericEmptyValueDefault"));
            }

            double scale;
            try
            {
                System.Windows.Documents.ZoomPercentageConverter valueConvertor = new System.Windows.Documents.ZoomPercentageConverter();
                // Text is parsed with WPF's ZoomPercentageConverter in the current culture; any
                // failure reports the same out-of-range message as a number outside the bounds.
                scale = (double)valueConvertor.ConvertBack(s, typeof(double), null, CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                return new System.Windows.Controls.ValidationResult(false, string.Format(LocalizersRegistry.Localize("PrintCustomScaleOutOfRangeError"), PdfPrintViewModel.PdfMinimumCustomScale, PdfPrintViewModel.PdfMaximumCustomScale));
            }

            // Bounds are inclusive: 1 and 1000 pass, while 0.5 or 1001 fail.
            if (scale < PdfPrintViewModel.PdfMinimumCustomScale || scale > PdfPrintViewModel.PdfMaximumCustomScale)
            {
                return new System.Windows.Controls.ValidationResult(false, string.Format(LocalizersRegistry.Localize("PrintCustomScaleOutOfRangeError"), PdfPrintViewModel.PdfMinimumCustomScale, PdfPrintViewModel.PdfMaximumCustomScale));
            }

            return new System.Windows.Controls.ValidationResult(true, string.Empty);
        }
    }
}
