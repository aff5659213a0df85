/*
 * Multi-value converter that turns three bound numbers into one localized sentence describing a
 * plan's devices. The numbers are the account count, the PC device count and the mobile device
 * count, in that order. The account count picks the single-user or per-user wording, and the
 * mobile count picks the PC-only or PC-and-mobile format string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using QuareFen.Localization.Resources;
using MiraLor.Utils.ValueConverters;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    /// <summary>
    ///     Converts the number of devices provided by a plan to a localized string
    /// </summary>
    public class MultiplePlansDevicesStringConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any of the three bindings has no value yet, WPF is told to keep the current
            // target value instead of receiving a partial string.
            if (values[0] == DependencyProperty.UnsetValue ||
                values[1] == DependencyProperty.UnsetValue ||
                values[2] == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            // Each value is read through ToString and int.Parse, so a bound number or numeric
            // string works, but text that is not a number throws FormatException.
            var accountsAmount = int.Parse(values[0].ToString());
            var pcDevicesAmount = int.Parse(values[1].ToString());
            var mobileDevicesAmount = int.Parse(values[2].ToString());
            string message;

            // Exactly one account uses the plain wording; any other count, including 0, uses the
            // per-user wording.
            if (accountsAmount == 1)
                message = GetPlanDevicesMessage(SharedStrings.PCPlanDevices, SharedStrings.PCMobilePlanDevices, pcDevicesAmount, mobileDevicesAmount);
            else
                message = GetPlanDevicesMessage(SharedStrings.PCPlanDevicesPerUser, SharedStrings.PCMobilePlanDevicesPerUser, pcDevicesAmount, mobileDevicesAmount);
            
            return message;
        }

        private string GetPlanDevicesMessage(string noMobileDevicesString, string mobileDevicesString, int pcDevices, int mobileDevices)
        {
            string message;

            // With zero mobile devices, the PC-only format receives just the PC count as {0};
            // otherwise the combined format gets PC as {0} and mobile as {1}.
            if (mobileDevices == 0)
            {
                message = string.Format(noMobileDevicesString, pcDevices);
            }
            else
            {
                message = string.Format(mobileDevicesString, pcDevices, mobileDevices);
            }

            return message;
        }
    }
}
