/*
 * Holds the print and export-to-PDF settings for a file menu print page and keeps the print
 * preview and print tickets in step with them. Init refreshes printers and asks for document
 * defaults. InitPrint then loads a printer snapshot under a 30-second cancel-and-restart operation
 * and applies either the last-used configuration or the printer's own defaults. Layout setters
 * raise PrintPreviewChanged through RedrawPrintPreview and set printSettingsChanged. Paper and
 * orientation changes also start an async hard-margin query, and a sequence counter drops its
 * stale results. UpdateTicketFromSettings and UpdateSettingsFromTicket copy values between this
 * model and a PrintTicket, and PagesToExport maps one-based preview positions to document page
 * indexes.
 */
using CommonServiceLocator;
using static quarefen.MeasureTypes;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.Telemetry;
using QuareFen.Threading.Tasks;
using QuareFen.Windows;
using MiraLor.AppMode;
using MiraLor.Commands;
using MiraLor.Controls.FileMenuWindow.Print.ViewModel;
using MiraLor.MeasurementUnits;
using MiraLor.MSValidation;
using MiraLor.Printing;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using MiraLor.ResourceManagement;
using ValidationResult = System.Windows.Controls.ValidationResult;

namespace MiraLor
{
    public abstract class FileMenuPrintViewModel : FileMenuPrintViewModelBase, IViewModelWithPageSettings
	{
		#region Fields

		/// <summary>
		/// Shared by every InitPrint run. Each run takes an operation from it and hands it back in
		/// finally, and that operation's token is what cancels the snapshot and hard-margin awaits.
		/// </summary>
		private readonly CancelAndRestartOperation refreshPrintersOperation;

        /// <summary>
        /// Passed to CancelAfter for each InitPrint run and printed in the cancellation log
        /// message, so a stalled spooler call gives up after 30 seconds.
        /// </summary>
        private static readonly TimeSpan PrinterOperationsTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The selected entry. The PageSize setter compares it by reference, so it must be one of
        /// the PageSizes instances for the combo box to show it.
        /// </summary>
        private PrinterPageSizes _pageSize;
		/// <summary>
		/// Captured from GetDefaultDocumentPageSize by InitDefaultDocumentProperties. It is the
		/// fallback in InitPrintPageSize and InitExportToPDFPageSize, and it is the entry
		/// AddCustomPageSize adds when no listed size matches it.
		/// </summary>
		private PrinterPageSizes _defaultDocumentPageSize;

		private FileMenuPrintMarginItem _selectedMargin;
		/// <summary>
		/// Captured from GetDefaultDocumentMargin. InitMarginItems adds it as a custom margin, and
		/// InitMargins uses it as the second fallback.
		/// </summary>
		private FileMenuPrintMarginItem _defaultDocumentMargin;

		private BindingList<FileMenuComboBoxItem> _orientationItems;
		/// <summary>
		/// Null means no choice. 1 means landscape and every other value is portrait, as
		/// ConvertOrientationToPageOrientation and GetOrientationFromTicket read it.
		/// </summary>
		private int? _orientation;

		/// <summary>
		/// Its Tag holds either a System.Printing.Duplexing or a DocumentDuplex, and
		/// UpdateTicketFromSettings switches on that type.
		/// </summary>
		private FileMenuComboBoxItemTag _printTwoSided;

		private BindingList<FileMenuComboBoxItem> _collatedItems;

		/// <summary>
		/// 0 means collated and 1 uncollated, the same order as CollatedItems.
		/// </summary>
		private int _collated;

		private OutputColorComboBoxItem outputColor;

		private bool _scaleToFit;
		/// <summary>
		/// Starts at 1. The setter rejects values below 1, so the count never drops under that.
		/// </summary>
		private int _numberOfCopies = 1;
		private int _maxNumberOfCopies = 1;
		/// <summary>
		/// One-based position within PagesToExport, not a document page number.
		/// </summary>
		private int _previewPage = 1;
		private double _zoom = 1.0;

		private Thickness _printerPageHardMargin;

		/// <summary>
		/// Document page indexes in preview order. With all pages selected this is 0..total-1.
		/// </summary>
		private List<int> pagesToExport;

        private PrinterDefaults printerDefaults;

        /// <summary>
        /// Each UpdatePrinterHardMargin call takes the next value. A query writes its result only
        /// if no newer call has started since.
        /// </summary>
        private int printerHardMarginUpdateSequence;

        #endregion

        #region Events

        /// <summary>
        /// Raised only when the export callback reports success.
        /// </summary>
        public event EventHandler ExportedToPDF;

		/// <summary>
		/// The argument is true when page size or orientation changed and false when only margins,
		/// scaling or the previewed page changed.
		/// </summary>
		public event EventHandler<bool> PrintPreviewChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Reads the locale's paper size. Zero is treated as no regional standard and gives null.
        /// Any other value is cast straight to PaperKind.
        /// </summary>
        protected virtual PaperKind? RegionStandardPaper
        {
            get
            {
                var psz = LocaleInfoEx.GetPaperSize();
                if (psz == 0)
                    return null;
                return (PaperKind)(int)psz;
            }
        }

        /// <summary>
        /// Backing list for PageSizes. The measure-unit handler also walks it directly.
        /// </summary>
        private BindingList<PrinterPageSizes> _pageSizes { get; set; } = new BindingList<PrinterPageSizes>();
		public BindingList<PrinterPageSizes> PageSizes
		{
			get => _pageSizes;
			protected set
			{
				// A new list that matches the current one size-for-size in both directions,
				// ignoring order and rotation, is dropped. The current instances then stay in
				// place, so PageSize, which is compared by reference, still points into the list.
				// Example: {A4, Letter} replaced by {Letter, A4} changes nothing.
				if (PageSizes != null && value != null
					&& PageSizes.Count == value.Count
					&& PageSizes.All(pps => FindPageSizes(value, pps) != null)
					&& value.All(pps => FindPageSizes(PageSizes, pps) != null))
				{
					return;
				}
				_pageSizes = value;
				NotifyPropertyChanged("PageSizes");
			}
		}
		public PrinterPageSizes PageSize
		{
			get => _pageSize;
			set
			{
				// Null is ignored, so a failed lookup such as FindPaperKind returning null keeps
				// the current size.
				if (!ReferenceEquals(_pageSize, value) && value != null)
				{
					_pageSize = value;
					// Queried before the notification so the new hard margin is requested as soon
					// as the paper changes. The call returns at once while loading.
					UpdatePrinterHardMargin();
					NotifyPropertyChanged("PageSize");
					if (PageSize != null)
						RedrawPrintPreview(true);
					printSettingsChanged = true;
				}
			}
		}

		public BindingList<FileMenuComboBoxItem> OrientationItems
		{
			get
			{
				// Built lazily through the virtual CreateOrientationComboBoxItems, so a subclass
				// can offer other items. Their positions must match the Orientation values.
				if (_orientationItems == null)
				{
					_orientationItems = CreateOrientationComboBoxItems();
				}
				return _orientationItems;
			}
		}
		public int? Orientation
		{
			get => _orientation;
			set
			{
				// Nullable comparison: null to null is no change, while null to 0 counts as a
				// change and triggers a redraw and a hard-margin query.
				if (_orientation != value)
				{
					_orientation = value;
					UpdatePrinterHardMargin();
					NotifyPropertyChanged("Orientation");
					RedrawPrintPreview(true);
					printSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// Run by ValidateControls only after the page range check passes.
		/// </summary>
		public IValidator Validator { get; set; }

		private BindingList<FileMenuPrintMarginItem> _marginItems { get; set; } = new BindingList<FileMenuPrintMarginItem>();
		public BindingList<FileMenuPrintMarginItem> MarginItems
		{
			get => _marginItems;
            private set
            {
                if (!ReferenceEquals(_marginItems, value))
                {
                    _marginItems = value;
                    NotifyPropertyChanged("MarginItems");
                }
            }
        }
		public FileMenuPrintMarginItem SelectedMargin
		{
			get => _selectedMargin;
			set
			{
				// Reference comparison. Null is ignored, so a failed FindMargin keeps the current
				// margin.
				if (!ReferenceEquals(_selectedMargin, value) && value != null)
				{
					_selectedMargin = value;
					NotifyPropertyChanged("SelectedMargin");
					// False because margins move content but leave the page dimensions unchanged.
					RedrawPrintPreview(false);
					printSettingsChanged = true;
				}
			}
		}

        private BindingList<FileMenuComboBoxItemTag> _printTwoSidedItems = new BindingList<FileMenuComboBoxItemTag>();
        public BindingList<FileMenuComboBoxItemTag> PrintTwoSidedItems
        {
            get => _printTwoSidedItems;
            private set
            {
                if (!ReferenceEquals(_printTwoSidedItems, value))
                {
                    _printTwoSidedItems = value;
                    NotifyPropertyChanged("PrintTwoSidedItems");
                }
            }
        }
        public FileMenuComboBoxItemTag PrintTwoSided
        {
            get => _printTwoSided;
            // Unlike PageSize and SelectedMargin, null is accepted here. It leaves the ticket's
            // duplex untouched in UpdateTicketFromSettings.
            set
            {
                if (!ReferenceEquals(_printTwoSided, value))
                {
                    _printTwoSided = value;
                    NotifyPropertyChanged(nameof(PrintTwoSided));
                    printSettingsChanged = true;
                }
            }
        }

        public BindingList<FileMenuComboBoxItem> CollatedItems
        {
            get
            {
                if (_collatedItems == null)
                {
                    _collatedItems = CreateCollatedComboBoxItems();
                }

                return _collatedItems;
            }
        }
        public int Collated
        {
            get => _collated;
            set
            {
                // The settings flag is set only when SetProperty returns true.
                if (SetProperty(ref _collated, value))
                {
                    printSettingsChanged = true;
                }
            }
        }

        public OutputColorComboBoxItem SelectedOutputColor
        {
            get => outputColor;
            // The callback flags changed settings for the same reason as Collated.
            set => SetProperty(ref outputColor, value, () => printSettingsChanged = true);
        }

        /// <summary>
        /// Empty until InitOutputColors runs, so FindOutputColorItem returns null before printer
        /// settings are applied.
        /// </summary>
        private IEnumerable<OutputColorComboBoxItem> outputColorItems = Array.Empty<OutputColorComboBoxItem>();

        public IEnumerable<OutputColorComboBoxItem> OutputColorItems
        {
            get => outputColorItems;
            set => SetProperty(ref outputColorItems, value);
        }

        /// <summary>
        /// Fixed order: Color, Grayscale, Monochrome. FindOutputColorItem picks an item by its
        /// Color value, not by position.
        /// </summary>
        private static IEnumerable<OutputColorComboBoxItem> CreateOutputColorItems()
        {
            return
              [
                CreateOutputColorItem(SharedStrings.miOutputColorColor, "PrintColor", OutputColor.Color),
                CreateOutputColorItem(SharedStrings.miOutputColorGrayscale, "PrintGrayscale", OutputColor.Grayscale),
                CreateOutputColorItem(SharedStrings.miOutputColorMonochrome, "PrintBW", OutputColor.Monochrome)
            ];
        }

        private static OutputColorComboBoxItem CreateOutputColorItem(string title, string image, OutputColor color)
        {
            return new OutputColorComboBoxItem
            {
                Title = title,
                ImageKey = image,
                Color = color,
            };
        }

        public bool ScaleToFit
		{
			get => _scaleToFit;
			set
			{
				if (_scaleToFit != value)
				{
					_scaleToFit = value;
					NotifyPropertyChanged("ScaleToFit");
					// Scaling changes how content fits the page but not the page size, hence
					// false.
					RedrawPrintPreview(false);
				}
			}
		}

		public int NumberOfCopies
		{
			get => _numberOfCopies;
			set
			{
				// Zero and negative values are dropped without notification, so the bound text box
				// keeps showing the rejected text while the property keeps its old value.
				if ((_numberOfCopies != value) && (value > 0))
				{
					_numberOfCopies = value;
					NotifyPropertyChanged("NumberOfCopies");
				}
			}
		}

		public int MaxNumberOfCopies
		{
			get => _maxNumberOfCopies;
			set
			{
				// Set from the printer capabilities in InitMaxNumberOfCopies.
				if (_maxNumberOfCopies != value)
				{
					_maxNumberOfCopies = value;
					NotifyPropertyChanged("MaxNumberOfCopies");
				}
			}
		}
		public int PreviewPage
		{
			get => _previewPage;
			set
			{
				// There is no range check here. NavigateTo clamps, and the CanNavigate properties
				// gate the step methods.
				if (_previewPage != value)
				{
					_previewPage = value;
					NotifyPropertyChanged("PreviewPage");

					// PreviewPageIdx is derived from PreviewPage, so it is notified by hand.
					NotifyPropertyChanged("PreviewPageIdx");
					RedrawPrintPreview(false);
				}
			}
		}

		public int PreviewPageIdx
		{
			get
			{
				// Maps the one-based position to a document page index. Example: with
				// PagesToExport [2, 3, 4] and PreviewPage 2 it returns 3. Positions outside
				// 1..Count give 0.
				if (PreviewPage > 0 && PagesToExport.Count >= PreviewPage)
				{
					return PagesToExport[PreviewPage - 1];
				}

				return 0;
			}
		}

		/// <summary>
		/// Zero when no page list has been built.
		/// </summary>
		public int PreviewPageCount => PagesToExport?.Count ?? 0;
		public double Zoom
		{
			get => _zoom;
			set
			{
				// Clamped into ZoomMin..ZoomMax. Example: 5 becomes 4.0 and 0.05 becomes 0.1. Only
				// the clamped value is compared and stored.
				double newZoom = Math.Min(Math.Max(value, ZoomMin), ZoomMax);
				if (Zoom != newZoom)
				{
					_zoom = newZoom;
					NotifyPropertyChanged("Zoom");
				}
			}
		}
		public virtual double ZoomMin => 0.1;
		public virtual double ZoomMax => 4.0;
		/// <summary>
		/// First and Prev share the same condition, as do Last and Next.
		/// </summary>
		public bool CanNavigatePagePrev => PreviewPageCount > 0 && PreviewPage > 1;
		public bool CanNavigatePageNext => PreviewPageCount > 0 && PreviewPage < PreviewPageCount;
		public bool CanNavigatePageFirst => PreviewPageCount > 0 && PreviewPage > 1;
		public bool CanNavigatePageLast => PreviewPageCount > 0 && PreviewPage < PreviewPageCount;
		public bool CanNavigateTo => PreviewPageCount > 0;
		/// <summary>
		/// Each read builds a new command. It goes through PremiumFeatureCommand under the name
		/// "Export To PDF" and always passes a null parameter.
		/// </summary>
		public ICommand ExportToPdfCommand => new PremiumFeatureCommand(new DelegateCommand(() => ExportToPdfExecute(null)), "Export To PDF");
		public ICommand RemoveWatermarkCommand => new DelegateCommand(RemoveWatermark);
		public Thickness PrinterPageHardMarginTw
		{
			get => _printerPageHardMargin;
			set
			{
				if (_printerPageHardMargin != value)
				{
					_printerPageHardMargin = value;
					NotifyPropertyChanged("PrinterPageHardMarginTw");
				}
			}
		}
		/// <summary>
		/// Exposed as ValidationDelegate values so the view can check copy counts and page ranges
		/// before they reach the properties.
		/// </summary>
		public ValidationDelegate ValidateNumberOfCopies => ValidateNumberOfCopiesFunc;
		public ValidationDelegate ValidateCustomRanges => ValidateCustomRangesFunc;

		public Action<string> OnCustomPageRangeFocusLossError
		{
			get
			{
				// The property name argument is ignored. Clearing PrintCustomPages lets the
				// PropertyChanged handler rebuild PagesToExport when that property reports the
				// change.
				return propertyName =>
				{
					PrintCustomPages = string.Empty;
				};
			}
		}

        /// <summary>
        /// Accepts every size by default. CreatePrinterPageSizes applies it to printer paper sizes,
        /// but the export-to-PDF list is built without it.
        /// </summary>
        protected Predicate<PrinterPageSizes> FilterDefaultPageSizes { get; set; } = (PrinterPageSizes _) => true;
        /// <summary>
        /// The three document-default hooks return null here. The first two are read by
        /// InitDefaultDocumentProperties; the orientation one is used only when InitOrientation's
        /// try block throws.
        /// </summary>
        protected virtual PrinterPageSizes GetDefaultDocumentPageSize => null;
		protected virtual FileMenuPrintMarginItem GetDefaultDocumentMargin => null;
		protected virtual int? GetDefaultDocumentOrientation => null;
        /// <summary>
        /// Remembers the last margin inserted as custom, so ClearCustomMargins can remove its copy
        /// before a new custom margin is added.
        /// </summary>
        protected FileMenuPrintMarginItem CustomMargin { get; set; }
        protected PrinterPageSizes GetDefaultPrintPageSize
        {
            get
            {
                // Without a ticket media size with both dimensions, the A4 entry is used.
                // Otherwise the ticket's DIP width and height are converted to inches and matched
                // in either orientation. Either path can yield null when PageSizes has no match.
                return CurrentPrintTicket == null
                    || CurrentPrintTicket.PageMediaSize == null
                    || !CurrentPrintTicket.PageMediaSize.Width.HasValue
                    || !CurrentPrintTicket.PageMediaSize.Height.HasValue ?
                    FindPaperKind((int)global::System.Drawing.Printing.PaperKind.A4)
                    : GetPageSizeByDimensions((Inches)new DeviceIndependentPixels(CurrentPrintTicket.PageMediaSize.Width.Value), (Inches)new DeviceIndependentPixels(CurrentPrintTicket.PageMediaSize.Height.Value));
            }
        }
        /// <summary>
        /// False when no printer defaults have been stored.
        /// </summary>
        protected bool IsLandscapeOriented => printerDefaults?.Landscape ?? false;
        private List<int> PagesToExport
        {
            get { return pagesToExport; }
            set
            {
                // An equal sequence leaves everything alone, so the preview keeps its current
                // page.
                if (PagesToExport != null && value != null && PagesToExport.SequenceEqual(value))
                    return;

                pagesToExport = value;
                NotifyPropertyChanged("PagesToExport");
                NotifyPropertyChanged("PreviewPageCount");
                // A new page list restarts the preview at its first page. This may redraw once
                // here and again below.
                PreviewPage = 1;
                NotifyPropertyChanged("PreviewPageIdx");
                RedrawPrintPreview(false);
            }
        }

        /// <summary>
        /// The last size added as custom. AddCustomPageSize removes its entry before adding a new
        /// one, so at most one such entry is added through it.
        /// </summary>
        private PrinterPageSizes CustomPageSize { get; set; }
        /// <summary>
        /// The A4 entry of the current PageSizes, or null when the list lacks it.
        /// </summary>
        private PrinterPageSizes GetDefaultExportToPDFPageSize => FindPaperKind((int)global::System.Drawing.Printing.PaperKind.A4);

        /// <summary>
        /// Null when MarginItems is null or empty.
        /// </summary>
        private FileMenuPrintMarginItem GetDefaultMargin => MarginItems?.FirstOrDefault();

		public IApplicationModeViewModel ApplicationMode { get; }
        #endregion

        #region Constructors

        public FileMenuPrintViewModel(IApplicationModeViewModel applicationMode)
		{
            ApplicationMode = applicationMode;
			this.refreshPrintersOperation = new CancelAndRestartOperation();
			// Unit changes only refresh the displayed values of existing sizes and margins. See
			// MeasureUnitsManager_MeasureUnitChanged.
			MeasureUnitsManager.MeasureUnitChanged += MeasureUnitsManager_MeasureUnitChanged;
            PropertyChanged += FileMenuPrintViewModel_PropertyChanged;
            // Leaving the page resets PrintWhat, which through the handler above resets the page
            // list.
            Deactivated += FileMenuPrintViewModel_Deactivated;
			// Builds the page list now, before anything reads PreviewPageIdx, which reads
			// PagesToExport.Count.
			GeneratePagesToExport();
        }

        #endregion

        #region Public Methods

        public static System.Drawing.RectangleF? GetPrinterImageableAreaForTicket(PrintTicket ticket, string printerName)
	    {
            return PrinterUtils.GetPrinterImageableAreaForTicket(ticket, printerName);
	    }
		/// <summary>
		/// Reads the imageable area for the ticket, then lets PrinterUtils turn it into a
		/// hard-margin Thickness.
		/// </summary>
		public static Thickness GetPrinterHardMarginFromTicket(PrintTicket ticket, string printerName)
		{
			var imageableArea = GetPrinterImageableAreaForTicket(ticket, printerName);

			return PrinterUtils.GetPrinterHardmarginFromTicket(ticket, imageableArea);
        }

        public static Task<Thickness> GetPrinterHardMarginFromTicketAsync(PrintTicket ticket, string printerName, CancellationToken token)
        {
            // Runs the spooler query on the thread pool. Task.Run gets the token, so a token
            // already cancelled stops the query before it starts.
            return Task.Run(() => GetPrinterHardMarginFromTicket(ticket, printerName), token)
                .DoNotWaitIfCancelled(token);
        }

        public void NavigatePagePrev()
		{
			// No bounds check here. Callers rely on CanNavigatePagePrev and CanNavigatePageNext.
			PreviewPage--;
		}
		public void NavigatePageNext()
		{
			PreviewPage++;
		}
		public void NavigatePageFirst()
		{
			PreviewPage = 1;
		}
		public void NavigatePageLast()
		{
			PreviewPage = PreviewPageCount;
		}
		public void NavigateTo(object arg)
		{
			try
			{
                // Conversion failures, such as a non-numeric string, are swallowed below and leave
                // PreviewPage unchanged.
                int pageIdx = Convert.ToInt32(arg);
                // Clamped to 1..PreviewPageCount. Example: "7" with 5 pages goes to page 5. With
                // no pages the result is 0, and PreviewPageIdx then returns 0.
                pageIdx = Math.Min(Math.Max(pageIdx, 1), PreviewPageCount);
				PreviewPage = pageIdx;
			}
			catch
			{
				// noop
			}
		}

        private async Task<Thickness> GetPrinterHardMarginAsync(CancellationToken token)
        {
            // Returns an empty Thickness instead of throwing when no queue or ticket exists, so
            // callers always get a margin.
            if (PrinterQueue == null)
                return new Thickness();

            var ticket = UpdatedPrintTicket;
            if (ticket == null)
                return new Thickness();

            return await GetPrinterHardMarginFromTicketAsync(ticket, Printer?.PrinterFullName, token);
        }

        public override void UpdateTicketFromSettings(ref PrintTicket ticket)
		{
			// Collated 0 maps to Collation.Collated; any other value maps to Uncollated.
			ticket.Collation = Collated == 0 ? System.Printing.Collation.Collated : System.Printing.Collation.Uncollated;

			ticket.CopyCount = NumberOfCopies;

			// A null Orientation comes out as Portrait here, because only 1 maps to Landscape.
			ticket.PageOrientation = ConvertOrientationToPageOrientation();

			if (PrintTwoSided != null)
			{
				switch (PrintTwoSided.Tag)
				{
                    case Duplexing duplexing:
						ticket.Duplexing = duplexing;
						break;
                    case DocumentDuplex documentDuplex:
						// Takes ticket by ref because this helper returns a ticket that replaces
						// the caller's one.
						ticket = XpsPrinterUtils.SetDocumentPrintTicketDuplexing(ticket, documentDuplex);
						break;
                    default:
                        // An unexpected tag type only sends a warning. The ticket keeps whatever
                        // duplex setting it had.
                        MsTelemetry.SendMessage(
                            $"Duplexing parameter should be either System.Printing.Duplexing or MiraLor.DocumentDuplex. {PrintTwoSided.Tag} given",
                            SeverityLevel.Warning,
                            false);
						break;
				}
			}
			if (PageSize != null)
				ticket.PageMediaSize = PageSize.ToPageMediaSize();
			var color = SelectedOutputColor?.Color;
			// With no output colour selected, the ticket's colour is left unchanged.
			if(color != null)
			{
                OutputColor outputColor = color.GetValueOrDefault();
				ticket.OutputColor = outputColor;
            }
		}

		public override Task PrintXPS(string printJobTitle, string xpsFileName, IProgress<float> progressFrom0To1 = null)
		{
			try
			{
				var printQueue = PrinterQueue;
				var ticket = UpdatedPrintTicket;
				if (printQueue != null && ticket != null)
				{
					// Returns the writer's task, so the caller awaits the actual print.
					return PrintViaXpsDocumentWriter(xpsFileName, printQueue, ticket, progressFrom0To1, printJobTitle);
				}
				else
				{
					if (printQueue is null)
						Log.WriteRelease(LogTag.PrintingTag, "Failed - no queue");
					if (ticket is null)
						Log.WriteRelease(LogTag.PrintingTag, "Failed - no ticket");
				}

			}
			catch (Exception ex)
			{
				Log.WriteRelease(LogTag.PrintingTag, $"PrintXPS throws {ex}");
			}

			// A missing queue or ticket, or a thrown exception, is logged and yields a null Task
			// instead of a failed one. Callers must check for null.
			return null;
		}

		/// <summary>
		/// Hook that runs before Init loads anything. EndInitialization is its counterpart at the
		/// end.
		/// </summary>
		public virtual void BeginInitialization()
		{ }

		public async Task Init()
		{
			BeginInitialization();
			BeginLoading();
			try
			{
                // Order matters. Printers load first, then the async hook can prepare document
                // defaults, and only then does InitDefaultDocumentProperties read them and call
                // Initialize.
                await RefreshPrinters(true);
                await OnDocumentDefaultsRequiredAsync();
                InitDefaultDocumentProperties();
                OnActivated();
                GeneratePagesToExport();
			}
			catch (PrintSystemException ex)
			{
				// Spooler failures are logged rather than thrown, so the page still opens with
				// whatever settings were loaded.
				Log.WriteRelease(LogTag.PrintingTag, $"Print initialization failed to reach the print spooler. Exception: {ex}");
			}finally
			{
				// Loading ends before the redraw is queued. RedrawPrintPreview does nothing while
				// IsLoading is true, so the setters above raised no redraws and this single
				// background-priority redraw catches up.
				EndLoading();
				EndInitialization();
				EldaNix.Current.Dispatcher.BeginInvoke(new Action(() => RedrawPrintPreview(true)), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        public override void UpdateSettingsFromTicket(PrintTicket ticket)
		{
			// Ticket Collated maps to 0; any other collation, including none, maps to 1.
			Collated = ticket.Collation == System.Printing.Collation.Collated ? 0 : 1;

			if (ticket.CopyCount != null)
			{
				NumberOfCopies = ticket.CopyCount.Value;
			}

			if (ticket.PageOrientation != null)
			{
				Orientation = GetOrientationFromTicket(ticket);
			}

			// A ticket without standard duplexing falls back to the DocumentDuplex value read by
			// XpsPrinterUtils. With standard duplexing, items are matched by their Duplexing tag.
			PrintTwoSided = ticket?.Duplexing == null
				? PrintTwoSidedItems?.FirstOrDefault(i => (DocumentDuplex)i.Tag == XpsPrinterUtils.GetDocumentPrintTicketDuplexing(ticket))
				: PrintTwoSidedItems?.FirstOrDefault(i => (Duplexing)i.Tag == ticket?.Duplexing);
			var paperKind = ticket.PageMediaSize.PageMediaSizeName.ToPaperKind();

			// A paper kind not in PageSizes gives null, which the PageSize setter ignores, so the
			// current size stays.
			PageSize = PageSizes.FirstOrDefault(ps => ps.Kind == paperKind);

			SetOutputColorFromTicket(ticket);
		}

		public override bool ValidateControls()
		{
			// Checked before the other validators, and the warning dialog is shown here, so an
			// invalid range blocks printing with a message.
			if (!IsPageRangeValid)
			{
				ShowInvalidPageRangeWarrning();
				return false;
			}
			return Validator.Validate();
		}

		public override Task PrintCore()
		{
			// Saved before printing so InitPrinterDefaults can restore these values for the same
			// printer later. The duplex tag is stored as text and matched back through
			// Tag.ToString().
			lastUsedPrinerConfiguration = new LastUsedPrinerConfiguration(
				NumberOfCopies,
				Collated,
				Orientation,
				PageSize?.RawKind,
				PrintTwoSided?.Tag.ToString(),
				Printer?.PrinterFullName,
				SelectedOutputColor?.Color);
			FileMenuPrintViewModelBase.CommitLastPrintedPrinterName(Printer?.PrinterFullName);
			return base.PrintCore();
		}

		public virtual void EndInitialization()
		{ }
        /// <summary>
        /// May be overridden by subclasses that need additional initialization logic
        /// </summary>
        protected virtual Task OnDocumentDefaultsRequiredAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns a new list on every call, because AddCustomPageMargin inserts into the list it
        /// is given.
        /// </summary>
        public virtual BindingList<FileMenuPrintMarginItem> GetDefaultPageMargins()
        {
            return new BindingList<FileMenuPrintMarginItem>()
            {
                CreateFileMenuPrintMarginItem(1, 1, 1, 1, SharedStrings.NormalMargins, "LayoutMenuNormal_large"),
                CreateFileMenuPrintMarginItem(2.2, 1.25, 2.2, 1.25, SharedStrings.WideMargins, "LayoutMenuWide_large"),
            };
        }

        public Task PrintViaXpsDocumentWriter(string xpsFileName, PrintQueue printQueue, PrintTicket ticket, IProgress<float> progressFrom0To1 = null, string printJobTitle = null)
        {
            // Services are resolved and a new worker is built for every print, so no worker state
            // carries over between jobs.
            ILogger logger = ServiceLocator.Current.GetInstance<ILogger>();
            IPrintingRegistryProvider printingRegistryProvider = ServiceLocator.Current.GetInstance<IPrintingRegistryProvider>();
            PrintXPSWorker printXpsWorker = new PrintXPSWorker(this, logger, printingRegistryProvider);

            return printXpsWorker.PrintViaXpsDocumentWriter(xpsFileName, printQueue, ticket, progressFrom0To1, printJobTitle);
        }

        public virtual object CreateExportToPdfParameter()
		{
			// Defaults to the page ranges chosen in PrintWhat. Subclasses can pass other data to
			// the export command.
			return GetPrintWhatPages();
		}
		public virtual void ExportToPdfExecute(object commandParameters)
		{
			try
			{
				// The range is checked first so an invalid selection shows the warning instead of
				// starting an export.
				if (!IsPageRangeValid)
				{
					ShowInvalidPageRangeWarrning();
					return;
				}
				CallbackWithResultCommand callback = new CallbackWithResultCommand(null, OnExportedToPDF)
				{
					Parameter = CreateExportToPdfParameter()
				};
				// Queued on the dispatcher, so the export runs after this method returns. The
				// catch below covers only exceptions thrown while building the callback and
				// parameter.
				EldaNix.Current.Dispatcher.BeginInvoke((Action)(() => OfficeCommandsBase.ExportToPDF.Execute(callback, null)));
			}
			catch (ArgumentException)
			{
			}
		}
		public GaldeTixResult ShowInvalidPageRangeWarrning()
		{
			return GaldeTix.Show(SharedStrings.ExportToPdfInvalidRangeDialogMessage, EldaNix.ApplicationName, GaldeTixButton.OK, GaldeTixImage.Exclamation);
		}
		/// <summary>
		/// Builds a new ticket for each fixed page. Page dimensions are converted from DIPs to
		/// inches before orientation, media size and paper source are applied.
		/// </summary>
		public virtual PrintTicket CreatePrintTicketForPage(FixedPage fixedPage, int pageIdx)
		{
			var printTicket = new PrintTicket();
			var width = (Inches)new DeviceIndependentPixels(fixedPage.Width);
			var height = (Inches)new DeviceIndependentPixels(fixedPage.Height);
			ApplyPageSizeAndOrientation(ref printTicket, width, height, pageIdx);
			ApplyPaperSource(ref printTicket, pageIdx);
			return printTicket;
		}
		public int GetPageIndexBySequence(int sequence)
		{
            if (PrintWhat == PrintWhatEnum.AllPages)
                return sequence - 1;
            var ranges = GetPrintWhatPages();
            var pages = new List<int>();
            foreach (var range in ranges)
            {
                if (range.PageFrom == range.PageTo)
                {
                    pages.Add(range.PageFrom);
                }
                else
                {
                    var first = Math.Min(range.PageFrom, range.PageTo);
                    // A reversed range is expanded in ascending order. Example: ranges 3-3 and 7-5
                    // give pages [3, 5, 6, 7], so sequence 2 returns 5 - 1 = 4.
                    pages.AddRange(Enumerable.Range(first, Math.Max(range.PageFrom, range.PageTo) - first + 1));
                }
            }
            return pages[sequence - 1] - 1;
        }

		public void PrintCompleted()
		{
			OnPrinted();
		}
		public void GeneratePagesToExport()
		{
            var customRanges = GetPrintWhatPages();
            // The backing field is cleared first so the setter's equal-sequence skip cannot apply.
            // Each call therefore notifies, returns to page 1 and redraws.
            pagesToExport = null;
            if (customRanges == null || !customRanges.Any())
            {
                // No ranges means every page, as zero-based indexes 0..total-1.
                PagesToExport = new List<int>(Enumerable.Range(0, GetTotalPagesCount));
            }
            else
            {
                PagesToExport = new List<int>(customRanges
                    .Select(range => new PageRange(RebasePageIdx(range.PageFrom), RebasePageIdx(range.PageTo)))
                    .SelectMany(range => CustomRangeParser.GetPageNumbersFromPageRange(range)));
            }
        }

		public virtual string GetPrintStatusText()
		{
			var viewModel = EldaNix.Current.MainWindow.DataContext as OfficeWindowViewModel;
			// Empty text when the main window's data context is not an OfficeWindowViewModel.
			if (viewModel == null)
				return string.Empty;
			else
				return string.Format(SharedStrings.PrintFileStatusTextFormat, viewModel.Document.CurrentFile.FileName);
		}

		#endregion

		#region Internal methods

		internal void InitDefaultDocumentProperties()
		{
            // The virtual defaults are captured before Initialize so a subclass's Initialize and
            // the later Init* fallbacks see them.
            _defaultDocumentPageSize = GetDefaultDocumentPageSize;
            _defaultDocumentMargin = GetDefaultDocumentMargin;
            Initialize();
		}

        internal void InitExportToPDF()
        {
            // The loading bracket keeps the setters below from redrawing or querying hard margins
            // for each intermediate value.
            BeginLoading();
            try
            {
                // The size list must exist before a size is picked, because FindPageSizes searches
                // PageSizes. Margin items likewise come before the margin selection.
                InitExportToPDFPageSizes();
                InitExportToPDFPageSize();
                InitOrientation();
                InitMarginItems();
                InitMargins();
            }
            finally
            {
                EndLoading();
            }
        }

        #endregion

        #region Protected methods

        protected static FileMenuPrintMarginItem CreateFileMenuPrintMarginItem(double left, double top, double right, double bottom, string title, string image)
		{
			return new FileMenuPrintMarginItem
			{
				Left = left,
				Top = top,
				Right = right,
				Bottom = bottom,
				Title = title,
				ImageKey = image
			};
		}
		protected static FileMenuPrintMarginItem CreateFileMenuPrintMarginItem(double left, double top, double right, double bottom, double header, double footer, string title, string image)
		{
			return new FileMenuPrintMarginItem
			{
				Left = left,
				Top = top,
				Right = right,
				Bottom = bottom,
				Header = header,
				Footer = footer,
				Title = title,
				ImageKey = image
			};
		}

        protected static bool EqualPageSize(PrinterPageSizes s1, PrinterPageSizes s2)
        {
            // Orientation-insensitive match: an 8.5 by 11 entry also matches an 11 by 8.5 request.
            return s1.Equals(s2.Width, s2.Height) || s1.Equals(s2.Height, s2.Width);
        }

        protected static FileMenuComboBoxItem CreateFileMenuComboBoxItem(string title, string description, string image)
		{
			return new FileMenuComboBoxItem
			{
				Title = title,
				Description = description ?? string.Empty,
				ImageKey = image ?? null
			};
		}
		protected virtual int? GetOrientationFromTicket(PrintTicket ticket)
		{
			// Only Landscape maps to 1. Portrait and every other orientation map to 0.
			return ticket.PageOrientation == System.Printing.PageOrientation.Landscape ? 1 : 0;
		}

		protected virtual PageOrientation? ConvertOrientationToPageOrientation()
		{
			return Orientation == 1 ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;
		}
		protected void ApplyPaperSource(ref PrintTicket ticket, int pageIdx)
		{
			var paperSource = GetPaperSource(pageIdx);
			// A default source leaves the ticket's input bin untouched. Otherwise the helper
			// returns a ticket that replaces the caller's.
			if (!paperSource.Equals(PaperSourceViewModel.Default))
			{
				ticket = XpsPrinterUtils.SetPrintTicketInputBin(ticket, paperSource.XmlValue);
			}
		}

		protected void ApplyPageSizeAndOrientation(ref PrintTicket ticket, Inches width, Inches height, int pageIdx)
		{
			ticket.PageOrientation = GetPrintingOrientation(width.Value, height.Value, pageIdx);
			ticket.PageMediaSize = GetPageMediaSize(width, height);
		}
		protected PageOrientation GetPrintingOrientation(double pageWidth, double pageHeight, int pageIdx)
		{
			// Page shape decides first: taller pages print portrait and wider pages landscape.
			// Only square pages fall through to the per-page virtual.
			if (pageHeight > pageWidth)
			{
				return PageOrientation.Portrait;
			}
			if (pageHeight < pageWidth)
			{
				return PageOrientation.Landscape;
			}
			return GetPageOrientation(pageIdx);
		}
		protected PageMediaSize GetPageMediaSize(Inches width, Inches height)
		{
			// Looks the page up in either orientation. Without a listed match, a custom media size
			// is built from the DIP dimensions.
			var size = GetPageSizeByDimensions(width, height) ?? GetPageSizeByDimensions(height, width);
			var deviceIndependentWidth = new DeviceIndependentPixels(width);
			var deviceIndependentHeight = new DeviceIndependentPixels(height);
			return size?.ToPageMediaSize() ?? new PageMediaSize((double)deviceIndependentWidth, (double)deviceIndependentHeight);
		}

		protected virtual PageOrientation GetPageOrientation(int pageIdx)
		{
			return PageOrientation.Portrait;
		}
		protected virtual PaperSourceViewModel GetPaperSource(int pageIdx)
		{
			return PaperSourceViewModel.Default;
		}
        protected void PageSetup(
			int orientation,
			PrinterPageSizes pageSize,
			FileMenuPrintMarginItem margin)
		{
			// Orientation is set before the size so its redraw and hard-margin query come first.
			// The size list gets the custom entry before PageSize looks it up.
			Orientation = orientation;
			PageSizes = AddCustomPageSize(PageSizes, pageSize);
			PageSize = FindPageSizes(pageSize);
			// The margin list is rebuilt only when MarginItems has been set to null.
			if (MarginItems == null)
			{
				InitMarginItems();
				InitMargins();
			}
			MarginItems = AddCustomPageMargin(MarginItems, margin);
			SelectedMargin = FindMargin(MarginItems, margin);
		}
		protected PrinterPageSizes GetPageSizeByDimensions(Inches w, Inches h)
		{
			// Searches a copy of the list and returns the first entry matching in either
			// orientation, or null.
			return PageSizes.ToList().Find(ps => ps.EqualsOrientationIrrelevant(w, h));
		}
		protected virtual void Initialize()
		{ }
		protected virtual BindingList<FileMenuComboBoxItem> CreateOrientationComboBoxItems()
		{
			return new BindingList<FileMenuComboBoxItem>()
			{
				CreateFileMenuComboBoxItem(SharedStrings.miLayoutMenuPortrait, string.Empty, "LayoutMenuPortrait"),
				CreateFileMenuComboBoxItem(SharedStrings.miLayoutMenuLandscape, string.Empty, "LayoutMenuLandscape")
			};
		}
		protected void RedrawPrintPreview(bool sizeChanged)
		{
			// All preview updates are dropped while loading. Init and InitPrint rely on a redraw
			// after EndLoading.
			if (!IsLoading)
			{
				PrintPreviewChanged?.Invoke(this, sizeChanged);
			}
		}

		protected void ClearCustomMargins(BindingList<FileMenuPrintMarginItem> margins)
		{
			// Margins are matched by value within a tolerance, so the removed item is the custom
			// copy even though it is a different instance.
			var cm = CustomMargin != null ? FindMargin(margins, CustomMargin) : null;
			if (cm != null)
			{
				margins.Remove(cm);
			}
		}

        protected BindingList<PrinterPageSizes> GetDefaultExportToPDFPageSizes()
        {
            return new BindingList<PrinterPageSizes>(
                PrinterPropertiesDialog.GetPaperSizes(null).OfType<PaperSize>()
                    .Select(ps => new PrinterPageSizes(ps)).ToList());
        }

        protected async Task<BindingList<PrinterPageSizes>> GetDefaultPrinterPageSizes(CancellationToken token = default)
        {
            try
            {
                // A missing printer or any failure, including cancellation, yields an empty list
                // instead of an exception.
                return Printer != null
                    ? CreatePrinterPageSizes(await PrinterPropertiesDialog.GetPaperSizesAsync(Printer.PrinterFullName).DoNotWaitIfCancelled(token))
                    : new BindingList<PrinterPageSizes>();
            }
            catch
            {
                return new BindingList<PrinterPageSizes>();
            }
        }

        protected FileMenuPrintMarginItem FindMargin(FileMenuPrintMarginItem margin)
		{
			return FindMargin(MarginItems, margin);
		}
		protected PrinterPageSizes FindPageSizes(PrinterPageSizes size)
		{
			return FindPageSizes(PageSizes, size);
		}

        protected virtual void InitMargins()
        {
            // Keeps the current margin if the list still contains an equal one, else the document
            // default, else the first item.
            SelectedMargin = FindMargin(SelectedMargin)
                ?? FindMargin(_defaultDocumentMargin)
                ?? GetDefaultMargin;
        }

        protected virtual void InitPrintPageSize()
        {
            // Printer default paper first, then the document's default size, then the ticket's
            // media size or A4. If all are null the setter keeps the current size.
            var printerPageSize = printerDefaults != null
                ? FindPaperKind(printerDefaults.PaperRawKind)
                : null;

            PageSize = printerPageSize
                ?? FindPageSizes(_defaultDocumentPageSize)
                ?? GetDefaultPrintPageSize;
        }

        protected virtual void InitOrientation()
		{
			try
			{
				// Any exception falls back to the document's default orientation, which may be
				// null.
				Orientation = IsLandscapeOriented ? 1 : 0;
			}
			catch
			{
				Orientation = GetDefaultDocumentOrientation;
			}
		}
		protected void InitMaxNumberOfCopies(PrintCapabilities caps)
		{
			// Keeps the current maximum when capabilities or MaxCopyCount are missing.
			MaxNumberOfCopies = caps?.MaxCopyCount ?? MaxNumberOfCopies;
		}
		protected void InitPrintPageSizes(BindingList<PrinterPageSizes> pageSizes)
		{
			PageSizes = AddCustomPageSize(pageSizes, _defaultDocumentPageSize);
		}

		protected void InitMarginItems()
		{
			MarginItems = AddCustomPageMargin(GetDefaultPageMargins(), _defaultDocumentMargin);
		}

		protected virtual BindingList<PrinterPageSizes> AddCustomPageSize(BindingList<PrinterPageSizes> sizes, PrinterPageSizes size)
		{
			// A size already present, in either orientation, adds nothing. Otherwise the previous
			// custom entry is removed first. Example: {A4, Letter} with a 5 by 7 default gains one
			// Custom 5 by 7 entry. The list passed in is changed and returned.
			if (size != null && FindPageSizes(sizes, size) == null)
			{
                var cs = FindPageSizes(sizes, CustomPageSize);
				if (cs != null)
				{
					sizes.Remove(cs);
				}
				CustomPageSize = size;
                AddCustomSize(sizes, size);
			}
			return sizes;
		}

		protected virtual BindingList<FileMenuPrintMarginItem> AddCustomPageMargin(BindingList<FileMenuPrintMarginItem> margins, FileMenuPrintMarginItem margin)
		{
			if (margin != null && FindMargin(margins, margin) == null)
			{
				// The previous custom margin is removed before a new one is added, so at most one
				// custom margin is kept from this path.
				ClearCustomMargins(margins);
				CustomMargin = margin;
                AddCustomMargin(margins, margin);
            }
			return margins;
		}

		protected virtual void AddCustomSize(BindingList<PrinterPageSizes> sizes, PrinterPageSizes size)
		{
			// Adds a copy named as custom with PaperKind.Custom. The size passed in stays out of
			// the list.
			sizes.Add(new PrinterPageSizes
			{
				PaperName = SharedStrings.miLayoutMenuPageCustom,
				Width = size.Width,
				Height = size.Height,
				Kind = PaperKind.Custom
			});
		}
		#endregion

		#region Private methods

		protected override async Task InitPrint()
		{
			// Disposing the operation at the end of the using block comes after EndOperation in
			// finally.
			using (var operation = refreshPrintersOperation.BeginOperation())
			{
                operation.CancelAfter(PrinterOperationsTimeout);
                var token = operation.Token;

                BeginLoading();
				try
				{
					var canRestoreLastUsedConfiguration = CanRestoreLastUsedConfiguration;
					// A pending snapshot for this printer is reused when one exists; otherwise a
					// new one is fetched. Both paths respect the token.
					var snapshotTask = TakePendingSnapshot(Printer?.PrinterFullName, canRestoreLastUsedConfiguration);
                    var snapshot = snapshotTask != null
                        ? await snapshotTask.DoNotWaitIfCancelled(token)
                        : await PrinterUtils.GetPrinterSnapshotAsync(
                            Printer?.PrinterName,
                            Printer?.PrinterFullName,
                            canRestoreLastUsedConfiguration,
                            token);
					var printerPageSizes = CreatePrinterPageSizes(snapshot.PaperSizes);
					var printTwoSidedItems = CreatePrintTwoSidedItems(snapshot.Capabilities, snapshot.DuplexingXmlNames);

					// Checked before applying, so a snapshot that arrives after timeout or
					// cancellation does not change any settings.
					token.ThrowIfCancellationRequested();

					ApplyPrinterSettings(snapshot.Capabilities, printerPageSizes, printTwoSidedItems, snapshot.PrinterDefaults);
					// The snapshot's hard margin is reused only when the selected paper kind and
					// orientation equal the printer defaults it was read with. Otherwise a new
					// query runs for the current selection.
					if (snapshot.HardMarginTw is { } snapshotHardMargin
						&& snapshot.PrinterDefaults is { } d
						&& Equals(PageSize?.RawKind, d.PaperRawKind)
						&& Equals(Orientation, d.Landscape ? 1 : 0))
					{
						PrinterPageHardMarginTw = snapshotHardMargin;
					}
					else
					{
						var printerHardMarginTw = await GetPrinterHardMarginAsync(token);
						PrinterPageHardMarginTw = printerHardMarginTw;
					}
				}
				catch (OperationCanceledException)
				{
					var tag = LogTag.PrintingTag;
					Log.WriteRelease(tag, $"Initialization of printer '{Printer?.PrinterFullName}' was canceled or exceeded {PrinterOperationsTimeout.TotalSeconds}s.");
                }
                catch (PrintSystemException ex)
                {
                    Log.WriteRelease(LogTag.PrintingTag, $"Failed to initialize printer '{Printer?.PrinterFullName}' from the print spooler. Exception: {ex}");
                }
                finally
				{
					refreshPrintersOperation.EndOperation(operation);
					EndLoading();

					// Loading state has changed, so WPF is asked to re-evaluate command CanExecute
					// states.
					CommandManager.InvalidateRequerySuggested();
				}
			}
		}

		private void ApplyPrinterSettings(
			PrintCapabilities caps,
			BindingList<PrinterPageSizes> pageSizes,
			BindingList<FileMenuComboBoxItemTag> twoSidedItems,
			PrinterDefaults defaults)
		{
            // Order matters. Page sizes, two-sided items and output colours must exist before
            // InitPrinterDefaults looks up entries in them.
            InitMaxNumberOfCopies(caps);
            InitPrintPageSizes(pageSizes);
			PrintTwoSidedItems = twoSidedItems;
			InitMarginItems();
			InitMargins();
			InitOutputColors();
			InitPrinterDefaults(caps, defaults);
		}

		private void InitOutputColors()
		{
			OutputColorItems = CreateOutputColorItems();
		}

		private OutputColorComboBoxItem FindOutputColorItem(OutputColor color)
		{
            // Null when no item has that colour. Assigning that null clears SelectedOutputColor.
            return OutputColorItems?.FirstOrDefault(oci => oci.Color == color);
		}

        private BindingList<PrinterPageSizes> CreatePrinterPageSizes(PrinterSettings.PaperSizeCollection paperSizes)
        {
            // A null collection gives an empty list. Each paper size becomes a PrinterPageSizes
            // entry and passes through FilterDefaultPageSizes.
            var pageSizes = paperSizes?.OfType<PaperSize>()
                .Select(ps => new PrinterPageSizes(ps))
                .Where(FilterDefaultPageSizes.Invoke)
                .ToList();

            return pageSizes == null
                ? new BindingList<PrinterPageSizes>()
                : new BindingList<PrinterPageSizes>(pageSizes);
        }

        private static FileMenuPrintMarginItem FindMargin(BindingList<FileMenuPrintMarginItem> margins, FileMenuPrintMarginItem margin)
		{
			if (margin is null)
				return null;

			// Compares within a tolerance of 1e-05 so values that went through unit conversion
			// still match.
			return margins.FirstOrDefault(m => m.Equals(margin, 1e-05));
		}

		private static FileMenuComboBoxItemTag CreateFileMenuComboBoxItemTag(string title, string description, string image, object tag)
		{
			return new FileMenuComboBoxItemTag
			{
				Title = title,
				Description = description,
				ImageKey = image,
				Tag = tag
			};
		}

		private static BindingList<FileMenuComboBoxItem> CreateCollatedComboBoxItems()
		{
			return new BindingList<FileMenuComboBoxItem>()
			{
				CreateFileMenuComboBoxItem(SharedStrings.miPrintCollated, SharedStrings.miPrintCollatedDetails, "PrintCollated"),
				CreateFileMenuComboBoxItem(SharedStrings.miPrintUncollated, SharedStrings.miPrintUncollatedDetails, "PrintUncollated")
			};
		}
		private static void AddCustomMargin(BindingList<FileMenuPrintMarginItem> margins, FileMenuPrintMarginItem margin)
		{
			var cm = new FileMenuPrintMarginItem
			{
				Left = margin.Left,
				Top = margin.Top,
				Right = margin.Right,
				Bottom = margin.Bottom,
				Header = margin.Header,
				Footer = margin.Footer,
				Title = margin.Title ?? SharedStrings.CustomMargins,
				ImageKey = margin.ImageKey ?? "LayoutMenuCustom",
				Id = margin.Id,
				IsCustom = true
			};
			// Custom margins go to the top of the list.
			margins.Insert(0, cm);
		}

		private static PrinterPageSizes FindPageSizes(IList<PrinterPageSizes> sizes, PrinterPageSizes size)
		{
			var w = size?.Width ?? null;
			var h = size?.Height ?? null;
			// A null size, or one missing width or height, matches nothing.
			if (w is null || h is null)
				return null;
			return sizes.FirstOrDefault(pps => EqualPageSize(pps, size));
        }

        private PrinterPageSizes FindPaperKind(int? rawKind)
        {
            // Matches on RawKind. A null or unknown kind returns null, which the PageSize setter
            // ignores.
            return PageSizes.ToList().Find(ps => ps.RawKind == rawKind);
        }

        private int RebasePageIdx(int pageIdx)
        {
            // Clamps a one-based page number into 1..total. Example: with 10 pages, 0 becomes 1
            // and 12 becomes 10.
            return Math.Min(Math.Max(pageIdx, 1), this.GetTotalPagesCount);
        }

        private void FileMenuPrintViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change to the page selection or custom ranges rebuilds PagesToExport.
            if (e.PropertyName == nameof(PrintWhat) || e.PropertyName == nameof(PrintCustomPages))
            {
                GeneratePagesToExport();
            }
        }

        private void InitCollation()
        {
            // A missing Collate value defaults to collated (0).
            Collated = (printerDefaults?.Collate ?? true) ? 0 : 1;
        }

        private void InitNumberOfCopies()
        {
            NumberOfCopies = printerDefaults?.Copies ?? 1;
        }

        private void InitPrintTwoSided()
        {
            if (printerDefaults?.Duplex is { } duplex && PrintTwoSidedItems != null)
            {
                // Maps the printer's default duplex to an item, preferring a Duplexing tag over a
                // DocumentDuplex tag. An unmatched or unknown value falls back to the first item.
                var selectedItem = duplex switch
                {
                    System.Drawing.Printing.Duplex.Simplex => FindTwoSidedItemByDuplexing(System.Printing.Duplexing.OneSided, DocumentDuplex.OneSided),
                    System.Drawing.Printing.Duplex.Horizontal => FindTwoSidedItemByDuplexing(System.Printing.Duplexing.TwoSidedShortEdge, DocumentDuplex.TwoSidedShortEdge),
                    System.Drawing.Printing.Duplex.Vertical => FindTwoSidedItemByDuplexing(System.Printing.Duplexing.TwoSidedLongEdge, DocumentDuplex.TwoSidedLongEdge),
                    _ => null,
                };

                PrintTwoSided = selectedItem ?? PrintTwoSidedItems.FirstOrDefault();
            }
            else
            {
                PrintTwoSided = PrintTwoSidedItems?.FirstOrDefault();
            }
        }

        private void InitOutputColor(IReadOnlyCollection<OutputColor> supportedColors, bool color)
		{
			// A colour default picks Color if supported. A non-colour default picks Grayscale,
			// then Monochrome. Everything else ends at Grayscale. Example: colour true on a
			// printer without Color support gives Grayscale.
			SelectedOutputColor =
				FindOutputColorItem(
					color && supportedColors.Contains(OutputColor.Color) ? OutputColor.Color :
					!color && supportedColors.Contains(OutputColor.Grayscale) ? OutputColor.Grayscale :
					!color && supportedColors.Contains(OutputColor.Monochrome) ? OutputColor.Monochrome :
					OutputColor.Grayscale);
		}

		private void SetOutputColorFromTicket(PrintTicket ticket)
		{
			// A ticket without an output colour leaves the selection unchanged.
			if (ticket.OutputColor is { } color)
			{
				SelectedOutputColor = FindOutputColorItem(color);
			}
		}
        private bool CanRestoreLastUsedConfiguration => CanRestoreLastUsedConfigurationFor(Printer?.PrinterFullName);
        private void InitPrinterDefaults(PrintCapabilities caps, PrinterDefaults defaults)
        {
            // Restoring last-used values skips storing printerDefaults, so IsLandscapeOriented and
            // InitPrintPageSize keep earlier defaults.
            if (CanRestoreLastUsedConfiguration)
            {
                NumberOfCopies = lastUsedPrinerConfiguration.NumberOfCopies;
                Collated = lastUsedPrinerConfiguration.Collated;
                Orientation = lastUsedPrinerConfiguration.Orientation;
                PageSize = FindPaperKind(lastUsedPrinerConfiguration.RawKind);
				PrintTwoSided = PrintTwoSidedItems.FirstOrDefault(i => i.Tag.ToString().Equals(lastUsedPrinerConfiguration.TwoSidedTag));
                if (lastUsedPrinerConfiguration.OutputColor is { } color)
                {
                    SelectedOutputColor = FindOutputColorItem(color);
                }
            }
            else
            {
                // Without defaults, the settings from the earlier Init* steps stay.
                if (defaults is null)
                    return;
                // Stored first because the Init* helpers below read printerDefaults, not the
                // parameter.
                printerDefaults = defaults;

                InitNumberOfCopies();
                InitCollation();
                InitOrientation();
                InitPrintPageSize();
                InitPrintTwoSided();

                IReadOnlyCollection<OutputColor> supportedColors = caps?.OutputColorCapability;
                // Missing capabilities are treated as supporting no colours, which leads to
                // Grayscale.
                InitOutputColor(supportedColors ?? Array.Empty<OutputColor>(), defaults.Color);
            }
        }
        private FileMenuComboBoxItemTag FindTwoSidedItemByDuplexing(Duplexing duplexing, DocumentDuplex documentDuplex)
        {
            // Matches a Duplexing tag first, then a DocumentDuplex tag. Returns null if neither is
            // listed.
            return PrintTwoSidedItems.FirstOrDefault(i => i.Tag is Duplexing d && d == duplexing)
                ?? PrintTwoSidedItems.FirstOrDefault(i => i.Tag is DocumentDuplex dd && dd == documentDuplex);
        }

        private void InitExportToPDFPageSize()
		{
			PageSize =
				FindPageSizes(PageSize) ??
				FindPageSizes(_defaultDocumentPageSize) ??
				GetDefaultExportToPDFPageSize;
        }

		private void InitExportToPDFPageSizes()
		{
			PageSizes = AddCustomPageSize(GetDefaultExportToPDFPageSizes(), _defaultDocumentPageSize);
		}

		private BindingList<FileMenuComboBoxItemTag> CreatePrintTwoSidedItems(PrintCapabilities caps, IReadOnlyList<XmlValue> duplexingXmlNames)
		{
			var twoSidedItems = new BindingList<FileMenuComboBoxItemTag>();
			// Without capabilities, or without a duplexing capability, the list stays empty.
			if (caps == null)
			{
				return twoSidedItems;
			}
			if (caps?.DuplexingCapability != null)
			{
				var wm = caps.DuplexingCapability;
                var dxn = duplexingXmlNames ?? Enumerable.Empty<XmlValue>();
				// A one-sided item is always added when duplexing capability exists. Its tag is
				// Duplexing.OneSided, else DocumentDuplex.OneSided found in the XML names, else
				// Duplexing.Unknown.
				if (wm.Contains(Duplexing.OneSided))
				{
					twoSidedItems.Add(CreateFileMenuComboBoxItemTag(
						SharedStrings.miOptionPrintOneSided,
						SharedStrings.miOptionPrintOneSidedDetails,
						"PrintOneSided",
						Duplexing.OneSided));
				}
				else if (dxn.Any(a => a.ValueNoPrefix == DocumentDuplex.OneSided.ToString()))
				{
					twoSidedItems.Add(CreateFileMenuComboBoxItemTag(
						SharedStrings.miOptionPrintOneSided,
						SharedStrings.miOptionPrintOneSidedDetails,
						"PrintOneSided",
						DocumentDuplex.OneSided));
				}
				else
				{
					twoSidedItems.Add(CreateFileMenuComboBoxItemTag(
						SharedStrings.miOptionPrintOneSided,
						SharedStrings.miOptionPrintOneSidedDetails,
						"PrintOneSided",
						Duplexing.Unknown));
				}

				// Two-sided items are added only when supported, either directly or through a
				// matching XML name.
				if (wm.Contains(Duplexing.TwoSidedShortEdge))
				{
					twoSidedItems.Add(CreateFileMenuComboBoxItemTag(
						SharedStrings.miOptionPrintBothSided,
						SharedStrings.miOptionPrintTwoSidedShort,
						"PrintTwoSidesShortEdge",
						Duplexing.TwoSidedShortEdge));
				}
				else if (dxn.Any(a => a.ValueNoPrefix == DocumentDuplex.TwoSidedShortEdge.ToString()))
				{
					twoSidedItems.Add(CreateFileMenuComboBoxItemTag(
						SharedStrings.miOptionPrintBothSided,
						SharedStrings.miOptionPrintTwoSidedShort,
						"PrintTwoSidesShortEdge",
						DocumentDuplex.TwoSidedShortEdge));
				}

                if (wm.Contains(Duplexing.TwoSidedLongEdge))
                {
                    twoSidedItems.Add(CreateFileMenuComboBoxItemTag(
                        SharedStrings.miOptionPrintBothSided,
                        SharedStrings.miOptionPrintTwoSidedLong,
                        "PrintTwoSidesLongEdge",
                        Duplexing.TwoSidedLongEdge));
                }
                else if (dxn.Any(a => a.ValueNoPrefix == DocumentDuplex.TwoSidedLongEdge.ToString()))
                {
                    twoSidedItems.Add(CreateFileMenuComboBoxItemTag(
                        SharedStrings.miOptionPrintBothSided,
                        SharedStrings.miOptionPrintTwoSidedLong,
                        "PrintTwoSidesLongEdge",
                        DocumentDuplex.TwoSidedLongEdge));
                }
            }
			return twoSidedItems;
		}

		private async void UpdatePrinterHardMargin()
		{
			// Skipped while loading. InitPrint sets the hard margin itself at the end.
			if (IsLoading)
			{
				return;
			}
			int sequence = ++printerHardMarginUpdateSequence;
			try
			{
				// No cancellation is used. Stale answers are dropped by comparing sequence numbers
				// after the await.
				var hardMargin = await GetPrinterHardMarginAsync(CancellationToken.None);

                // Example: calls 5 and 6 start, and call 5 returns last. Its result is discarded
                // because the counter is already 6.
                if (sequence == printerHardMarginUpdateSequence)
				{
					PrinterPageHardMarginTw = hardMargin;
				}
			}
			catch (Exception ex)
			{
				Log.WriteRelease(LogTag.PrintingTag, $"Failed to query the hard margins of printer '{Printer?.PrinterFullName}', keeping the previous value. Exception: {ex}");
			}
		}

		private void MeasureUnitsManager_MeasureUnitChanged(object sender, EventArgs e)
		{
			// Each item is told its values changed so bound text shows in the new unit. The lists
			// themselves stay the same.
			if (_pageSizes != null)
			{
				foreach (var size in _pageSizes)
				{
					size.NotifyPageSizeChanged();
				}
			}
			if (_marginItems != null)
			{
				foreach (var margin in _marginItems)
				{
					margin.NotifyMarginsChanged();
				}
			}
		}

		#endregion

		#region Helpers

		protected void OnExportedToPDF(bool success)
		{
			if (success)
			{
				ExportedToPDF?.Invoke(this, EventArgs.Empty);
			}
		}

		#endregion

		#region ValidationDelegates

		private ValidationResult ValidateNumberOfCopiesFunc(object value, CultureInfo cultureInfo)
		{
			// Accepts any text that parses as an unsigned integer. Example: "3" passes, while "-1"
			// and "abc" fail.
			if (!uint.TryParse(value.ToString(), out _))
				return new ValidationResult(false, SharedStrings.Validation_EntryNotPositiveInteger);

			return new ValidationResult(true, string.Empty);
		}

		private ValidationResult ValidateCustomRangesFunc(object value, CultureInfo cultureInfo)
		{
			try
			{
				var stringValue = value?.ToString() ?? string.Empty;
				// Only success or failure is used. Parser messages are shown as they are, and any
				// other exception gets the generic invalid-range message.
				CustomRangeParser.ParseCustomRange(stringValue, ParsePageNumber, false);
				return new ValidationResult(true, string.Empty);
			}
			catch (Exceptions.CustomRangeParsingException ex)
			{
				return new ValidationResult(false, ex.Message);
			}
			catch (Exception)
			{
				return new ValidationResult(false, SharedStrings.InvalidPageRangeMessage);
			}
		}
		private void RemoveWatermark()
		{
			// Asks the locked-feature service to show its dialog, tagged as triggered from the
			// dialog banner.
			EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(
				"RemoveWatermark",
				triggeredBy: TriggeredBySource.DialogBanner);
		}

		private void FileMenuPrintViewModel_Deactivated(object sender, EventArgs e)
		{
			// Leaving the page resets the selection to all pages.
			PrintWhat = PrintWhatEnum.AllPages;
		}

        #endregion

    }
}
