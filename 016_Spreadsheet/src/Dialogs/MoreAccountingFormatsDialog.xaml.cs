/*
 * Edits an accounting number format, starting from an accounting version of the caller's current
 * format. The constructor prepares the embedded number format editor and fills it through
 * AccountingFor. OK packs the edited format into a Format exposed by the Format property. For
 * accounting or currency formats that carry a locale, OK also records that locale as the ribbon's
 * last used one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ExcelLibInterop;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for MoreAccountingFormatsDialog.xaml
    /// </summary>
    public partial class MoreAccountingFormatsDialog : DialogWindow2
    {

        Format data;

        public MoreAccountingFormatsDialog(NumberFormat current)
        {
            InitializeComponent();
            NumberFormatDialog.InitModal();
            NumberFormatDialog.NumberFormat = AccountingFor(current);
        }

        /// <summary>
        /// An accounting format is kept as is. A currency format becomes accounting with the same
        /// decimals (2 if unset), chosen by locale when that is positive, else by currency string.
        /// For example, currency "€" with no decimals gives Accounting("€", 2). Anything else,
        /// including null or a currency with neither locale nor string, gets built-in 44.
        /// </summary>
        private static NumberFormat AccountingFor(NumberFormat current)
        {
            if (current != null && current.Type == EFormatTypes.eFormatAccounting)
            {
                return current;
            }

            if (current != null && current.Type == EFormatTypes.eFormatCurrency)
            {
                int dec = current.UIData.DecimalPlaces ?? 2;
                if (current.UIData.Locale.GetValueOrDefault(0) > 0)
                {
                    return NumberFormat.Accounting(current.UIData.Locale.Value, dec);
                }
                else if (!string.IsNullOrEmpty(current.UIData.CurrencyString))
                {
                    return NumberFormat.Accounting(current.UIData.CurrencyString, dec);
                }
            }

            return NumberFormat.BuiltIn(44);
        }


        /// <summary>
        /// Null until OK has been clicked.
        /// </summary>
        internal Format Format
        {
            get { return data; }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            data = new ExcelLibInterop.Format();
            data.NumberFormat = NumberFormatDialog.NumberFormat;

            if (NumberFormatDialog.NumberFormat.Type == EFormatTypes.eFormatAccounting || NumberFormatDialog.NumberFormat.Type == EFormatTypes.eFormatCurrency)
            {
                int? locale = NumberFormatDialog.NumberFormat.UIData.Locale;
                if (locale != null)
                {
                    Spreadsheet.ViewModels.ViewModelsFactory.NumberFormatRibbonViewModel.LastUsedLocale = locale.Value;
                }
            }

            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    
    }
}
