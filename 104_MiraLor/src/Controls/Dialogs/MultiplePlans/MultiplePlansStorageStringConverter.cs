/*
 * Multi-value converter that turns a plan's account count and its storage size into one localized
 * storage sentence. Exactly one account uses the general wording and any other count uses the
 * per-user wording.
 */
using System;
using System.Windows.Data;
using QuareFen.Localization.Resources;
using MiraLor.Utils.ValueConverters;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    /// <summary>
    ///     Converts the amount of storage provided by a plan to a localized string
    /// </summary>
    public class MultiplePlansStorageStringConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If either binding has no value yet, WPF is told to keep the current target value
            // instead of receiving a partial string.
            if (values[0] == System.Windows.DependencyProperty.UnsetValue ||
                values[1] == System.Windows.DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            var accountsAmount = int.Parse(values[0].ToString());
            // Storage is parsed as a long because a byte count can exceed the int range.
            // Non-numeric text throws FormatException.
            var storageAmount = long.Parse(values[1].ToString());
            string message;

            // ToKBytesString(0) formats the byte count with zero decimal places before it is
            // placed into the localized template.
            if (accountsAmount == 1)
                message = string.Format(SharedStrings.PlanStorageGeneral, storageAmount.ToKBytesString(0));
            else
                message = string.Format(SharedStrings.PlanStoragePerUser, storageAmount.ToKBytesString(0));

            return message;
        }
    }
}
