/*
 * Binds a Pages value to a group of radio-style toggles. A toggle is checked when the bound value
 * equals its ConverterParameter, and checking it writes that parameter back. Unchecking returns
 * Binding.DoNothing, so the toggle that lost its check does not overwrite the value just chosen.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Globalization;
using Binding = System.Windows.Data.Binding;

namespace PDFEditorApp.WIAScanners
{
    public class PageToBoolConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Pages)value == (Pages)parameter;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value == false)
                return Binding.DoNothing;
            return (Pages)parameter;
        }
    }
}
