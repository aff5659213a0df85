using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;

namespace Spreadsheet.ViewModels.Ribbon
{
    /// <summary>
    /// The number format of the selection, as the ribbon's number-format commands set it; the SelectionViewModel holds
    /// it and ViewModelsFactory hands it on. The Home tab's number format box applies a format code picked from its list
    /// or typed in it; the buttons set the engine's default format of a kind, or step the selection's decimals. It is the number format page's model when
    /// that page edits the selection without a dialog (modeless).
    /// </summary>
    public class NumberFormatRibbonViewModel : Bindables.BindableNumberFormatBase
    {
        /// <summary>The locale of the last currency or accounting format chosen in a number format dialog.</summary>
        public int LastUsedLocale { get; set; }

        private static void Apply(ExecutedRoutedEventArgs e, NumberFormat format)
        {
            ExcelLib.ApplySelectionFormat(new Format { NumberFormat = format });
            e.Handled = true;
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AlignmentFormatRibbonViewModel.CanApplyFormat;
        }

        internal void DoSetDefaultAccountingFormat(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromType(EFormatTypes.eFormatAccounting, 2));

        /// <summary>The accounting format in the currency of the command's parameter (a currency symbol), else the default.</summary>
        internal void DoSetPredefinedAccounting(object sender, ExecutedRoutedEventArgs e) =>
            Apply(e, e.Parameter is string currency && currency.Length > 0 ? NumberFormat.Accounting(currency, 2) : NumberFormat.FromType(EFormatTypes.eFormatAccounting, 2));

        internal void DoSetPercentageFormat(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromType(EFormatTypes.eFormatPercentage, 0));

        internal void DoApplyDefaultPercentageFormat(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromType(EFormatTypes.eFormatPercentage, 0));

        /// <summary>Thousands separators and two decimals, without a currency.</summary>
        internal void DoSetPredefinedCommaStyle(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromCode("#,##0.00"));

        internal void DoNumberFormatWTwoPlaces(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromCode("#,##0.00"));

        internal void DoApplyDefaultTimeFormat(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromCode("h:mm:ss AM/PM"));

        internal void DoDateFormatDDMMYYYY(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromCode("dd/mm/yyyy"));

        internal void DoApplyDefaultCurrencyFormat(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromType(EFormatTypes.eFormatCurrency, 2));

        internal void DoApplyDefaultScientificFormat(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.FromType(EFormatTypes.eFormatScientific, 2));

        internal void DoApplyGeneralFormat(object sender, ExecutedRoutedEventArgs e) => Apply(e, NumberFormat.General());

        internal void DoIncreaseDecimal(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ChangeSelectionDecimals(1);
            e.Handled = true;
        }

        internal void DoDecreaseDecimal(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ChangeSelectionDecimals(-1);
            e.Handled = true;
        }

        /// <summary>The More Accounting Formats dialog: an accounting format in any currency, for the selection.</summary>
        internal void DoMoreAccounting(object sender, ExecutedRoutedEventArgs e)
        {
            NumberFormat current = ExcelLib.GetSelectionFormat(out Format format) ? format.NumberFormat : null;
            var dialog = new MoreAccountingFormatsDialog(current);
            if (DialogService.ShowDialog(dialog, sender) == true)
            {
                ExcelLib.ApplySelectionFormat(dialog.Format);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The number format box: a format code picked from its list (the parameter) or typed in it ("#do#", on Enter:
        /// the box's text) is applied to the selection; Escape ("#dont#") shows the selection's format in the box again.
        /// </summary>
        internal void DoApplyPredefinedNumberFormat(object sender, ExecutedRoutedEventArgs e)
        {
            var box = e.OriginalSource as System.Windows.Controls.TextBox;
            string code = e.Parameter as string;
            if (code == "#dont#")
            {
                if (box != null)
                    box.Text = ExcelLib.GetSelectionFormat(out Format format) ? format.NumberFormat?.FormatCode : string.Empty;
                e.Handled = true;
                return;
            }
            if (code == "#do#")
                code = box?.Text ?? (e.OriginalSource as System.Windows.Controls.ComboBox)?.Text;
            if (!string.IsNullOrEmpty(code))
                Apply(e, NumberFormat.FromCode(code));
        }
    }
}
