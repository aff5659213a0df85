using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CommonServiceLocator;
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The active sheet's page setup as the page layout commands set it (margins, orientation, size, scaling, print
    /// area, page breaks, header and footer); the workbook's DocumentViewModel holds it and ViewModelsFactory hands it
    /// on. The preset commands set it through the engine at once; the page setup dialog edits its properties, loaded
    /// from the engine when it opens and applied on OK. The margins, scaling and paper size last chosen are kept for the
    /// next session (IExcelSettingsService).
    /// </summary>
    public class PageSetupPropertiesViewModel : INotifyPropertyChanged
    {
        private static readonly MarginSettings NormalMargins = new MarginSettings { Left = 0.7, Right = 0.7, Top = 0.75, Bottom = 0.75, Header = 0.3, Footer = 0.3 };
        private static readonly MarginSettings WideMargins = new MarginSettings { Left = 1, Right = 1, Top = 1, Bottom = 1, Header = 0.5, Footer = 0.5 };
        private static readonly MarginSettings NarrowMargins = new MarginSettings { Left = 0.25, Right = 0.25, Top = 0.75, Bottom = 0.75, Header = 0.3, Footer = 0.3 };

        public event PropertyChangedEventHandler PropertyChanged;

        private static IExcelSettingsService Settings => ServiceLocator.Current.GetInstance<IExcelSettingsService>();

        private static bool CanChange => ViewModelsFactory.DocumentViewModelOrNull?.CanModifyDocument == true;

        #region The dialog's properties

        public bool IsLandscape { get; set; }

        public double PaperWidth { get; set; }

        public double PaperHeight { get; set; }

        public MarginSettings Margins { get; set; } = new MarginSettings();

        public PrintScaleSettings Scaling { get; set; } = new PrintScaleSettings { Scale = 100 };

        public bool PrintGridlines { get; set; }

        public bool PrintHeadings { get; set; }

        public string Header { get; set; }

        public string Footer { get; set; }

        /// <summary>Reads the active sheet's page setup into the dialog's properties.</summary>
        internal void Load()
        {
            PageSetupUIOptions options = ExcelLib.GetActivePageSetup();
            IsLandscape = options.PageSetup?.Orientation == Orientation.msoLandscape;
            PaperWidth = options.PageSetup?.PaperWidth ?? 0;
            PaperHeight = options.PageSetup?.PaperHeight ?? 0;
            PrintGridlines = options.PrintOptions?.PrintGridlines == true;
            PrintHeadings = options.PrintOptions?.PrintHeadings == true;
            ExcelLib.GetActiveSheetMargins(out double left, out double top, out double right, out double bottom, out double header, out double footer);
            Margins = new MarginSettings { Left = left, Top = top, Right = right, Bottom = bottom, Header = header, Footer = footer };
            ExcelLib.GetActiveSheetPrintScaling(out bool fitToPage, out uint fitToWidth, out uint fitToHeight, out double scale);
            Scaling = new PrintScaleSettings { FitToPage = fitToPage, FitToWidth = fitToWidth, FitToHeight = fitToHeight, Scale = scale };
            Header = ExcelLib.GetActiveSheetHeaderFooter(true);
            Footer = ExcelLib.GetActiveSheetHeaderFooter(false);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>Sets the dialog's properties as the active sheet's page setup.</summary>
        internal void Apply()
        {
            PageSetupUIOptions options = ExcelLib.GetActivePageSetup();
            options.PageSetup ??= new PageSetupUI();
            options.PageSetup.Orientation = IsLandscape ? Orientation.msoLandscape : Orientation.msoPortrait;
            options.PageSetup.PaperWidth = PaperWidth;
            options.PageSetup.PaperHeight = PaperHeight;
            options.PrintOptions ??= new PrintOptionsUI();
            options.PrintOptions.PrintGridlines = PrintGridlines;
            options.PrintOptions.PrintHeadings = PrintHeadings;
            ExcelLib.ApplyActivePageSetup(options);
            SetMargins(Margins);
            SetScaling(Scaling);
            ExcelLib.SetActiveSheetHeaderFooter(Header ?? string.Empty, Footer ?? string.Empty);
        }

        #endregion

        private static void SetMargins(MarginSettings margins)
        {
            ExcelLib.SetActiveSheetMargins(margins.Left, margins.Top, margins.Right, margins.Bottom, margins.Header, margins.Footer);
            Settings.LastUserMargins = margins;
        }

        private static void SetScaling(PrintScaleSettings scaling)
        {
            ExcelLib.SetActiveSheetPrintScaling(scaling.FitToPage, scaling.FitToWidth, scaling.FitToHeight, scaling.Scale);
            Settings.LastUserPrintScaling = scaling;
        }

        /// <summary>Changes one part of the active sheet's page setup (orientation, size, print options).</summary>
        private static void ChangePageSetup(ExecutedRoutedEventArgs e, System.Action<PageSetupUIOptions> change)
        {
            PageSetupUIOptions options = ExcelLib.GetActivePageSetup();
            options.PageSetup ??= new PageSetupUI();
            options.PrintOptions ??= new PrintOptionsUI();
            change(options);
            ExcelLib.ApplyActivePageSetup(options);
            e.Handled = true;
        }

        private static void Allow(CanExecuteRoutedEventArgs e, System.Func<bool> engineAllows)
        {
            if (CanChange && engineAllows())
            {
                e.CanExecute = true;
            }
        }

        private static void Run(ExecutedRoutedEventArgs e, System.Action engineCall)
        {
            engineCall();
            e.Handled = true;
        }

        #region Page breaks

        internal void CanUsePageBreaks(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        /// <summary>Manual page breaks go above and left of the active cell.</summary>
        internal void DoInsertPageBreaks(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.InsertPageBreak);

        internal void CanInsertPageBreaks(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertPageBreak);

        internal void DoRemovePageBreaks(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.RemovePageBreak);

        internal void CanRemovePageBreaks(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.HasPageBreakAtActiveCell);

        internal void DoResetAllPageBreaks(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.ResetAllPageBreaks);

        internal void CanResetPageBreaks(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.HasManualPageBreaks);

        /// <summary>The dashed lines where the pages break show on the sheet, or not.</summary>
        internal void ToggleViewPageBreaks(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.PageBreaksVisible = !ExcelLib.PageBreaksVisible);

        internal void CanToggleViewPageBreaks(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        /// <summary>The sheet shows its pages (the print area, numbered, with its breaks to drag), or its normal view.</summary>
        internal void TogglePageBreakPreviewMode(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.PageBreakPreviewMode = !ExcelLib.PageBreakPreviewMode);

        internal void CanPageBreakPreview(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        #endregion

        #region Print area and print options

        internal void CanUsePrintArea(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        internal void DoSetPrintArea(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetPrintArea(false));

        internal void CanSetPrintArea(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        internal void DoClearPrintArea(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.ClearPrintArea);

        internal void CanClearPrintArea(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.HasPrintArea);

        internal void DoAddToPrintArea(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetPrintArea(true));

        internal void CanAddToPrintArea(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.HasPrintArea);

        internal void CanMenuGridlines(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        internal void TogglePrintGridlines(object sender, ExecutedRoutedEventArgs e) => ChangePageSetup(e, o => o.PrintOptions.PrintGridlines = !o.PrintOptions.PrintGridlines);

        internal void TogglePrintHeadings(object sender, ExecutedRoutedEventArgs e) => ChangePageSetup(e, o => o.PrintOptions.PrintHeadings = !o.PrintOptions.PrintHeadings);

        #endregion

        #region Orientation, size and margins

        internal void CanSetPageSetupOptions(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        internal void SetLandscape(object sender, ExecutedRoutedEventArgs e) => ChangePageSetup(e, o => o.PageSetup.Orientation = Orientation.msoLandscape);

        internal void SetPortrait(object sender, ExecutedRoutedEventArgs e) => ChangePageSetup(e, o => o.PageSetup.Orientation = Orientation.msoPortrait);

        /// <summary>The paper size of the command's parameter (its width and height) becomes the sheet's, and the last one chosen.</summary>
        internal void SetPageSize(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is PageSettings size)
            {
                ChangePageSetup(e, o =>
                {
                    o.PageSetup.PaperWidth = size.Width;
                    o.PageSetup.PaperHeight = size.Height;
                });
                Settings.LastUserPageSettings = size;
            }
        }

        internal void SetNormalMargins(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetMargins(NormalMargins));

        internal void SetWideMargins(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetMargins(WideMargins));

        internal void SetNarrowMargins(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetMargins(NarrowMargins));

        /// <summary>The margins last set, in this session or an earlier one; the normal ones when none were.</summary>
        internal void SetLastMargins(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetMargins(Settings.LastUserMargins ?? NormalMargins));

        #endregion

        #region Scaling

        internal void CanSetPrintScaleOptions(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        internal void SetNoPintScaling(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetScaling(new PrintScaleSettings { Scale = 100 }));

        internal void SetPrintFitOnOnePageScaling(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetScaling(new PrintScaleSettings { FitToPage = true, FitToWidth = 1, FitToHeight = 1, Scale = 100 }));

        /// <summary>All rows on one page: as many pages wide as needed (0), one page tall.</summary>
        internal void SetPrintFitRowsOnOnePageScaling(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetScaling(new PrintScaleSettings { FitToPage = true, FitToWidth = 0, FitToHeight = 1, Scale = 100 }));

        internal void SetPrintFitColumnsOnOnePageScaling(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetScaling(new PrintScaleSettings { FitToPage = true, FitToWidth = 1, FitToHeight = 0, Scale = 100 }));

        internal void SetLastCustomScaling(object sender, ExecutedRoutedEventArgs e) => Run(e, () => SetScaling(Settings.LastUserPrintScaling ?? new PrintScaleSettings { Scale = 100 }));

        #endregion

        #region The page setup dialog

        internal void ShowCustomMargins(object sender, ExecutedRoutedEventArgs e) => ShowDialog(sender, e, 1);

        internal void ShowPageSetupDialog(object sender, ExecutedRoutedEventArgs e) => ShowDialog(sender, e, 0);

        internal void InsertHeaderFooter(object sender, ExecutedRoutedEventArgs e) => ShowDialog(sender, e, 2);

        internal void ShowCustomScalingOptions(object sender, ExecutedRoutedEventArgs e) => ShowDialog(sender, e, 0);

        internal void ShowCustomPaperSize(object sender, ExecutedRoutedEventArgs e) => ShowDialog(sender, e, 0);

        /// <summary>
        /// The page setup dialog at one of its tabs (page, margins, header and footer, sheet); OK applies it, and its
        /// print preview button applies it and shows the file menu's print page.
        /// </summary>
        private void ShowDialog(object sender, ExecutedRoutedEventArgs e, int tab)
        {
            Load();
            var dialog = new PageSetupPropertiesDialog { DataContext = this };
            dialog.tabControl.SelectedIndex = tab;
            if (DialogService.ShowDialog(dialog, sender) == true)
            {
                Apply();
                if (dialog.NeedToShowPreviewAfterClose)
                {
                    (Application.Current?.MainWindow as MiraLor.MSWindow)?.ShowFileMenu(true, "Print");
                }
            }
            e.Handled = true;
        }

        #endregion
    }
}
