/*
 * Turns a CloudSpace into its size capped at its maximum, so size 120 with maximum 100 gives 100.
 * Any other input returns Binding.DoNothing, and the binding keeps its current value.
 */
using System;
using System.Globalization;

using MiraLor.Utils.ValueConverters;
using SynchronizerApp.ViewModels;

namespace SynchronizerApp.ValueConverters;

public class CloudSpaceToProgressUsedSpaceConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is CloudSpace cloudSpace)
        {
            return Math.Min(cloudSpace.Size, cloudSpace.Maximum);
        }

        return System.Windows.Data.Binding.DoNothing;
    }
}
