/*
 * Multi-value converter that returns the annual-plan message only for exactly two plan values with
 * the first yearly and the second monthly.
 */
using System;
using System.Globalization;
using System.Linq;

using QuareFen.Wpf.Converters;
using Synchronizer.Localization.Resources;
using SynchronizerApp.Upgrade.ViewModels;

namespace SynchronizerApp.ValueConverters;

public class PlanInfoToSavingStringConverter : BaseMultiValueConverter
{
    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // OfType drops nulls and other types, so only plan values are counted, and their order is
        // kept.
        var filteredValues = values
            .OfType<TelreZoPlanInfo>()
            .ToList();
        
        var result = string.Empty;
        
        // One plan, three plans, or monthly followed by yearly all give an empty string.
        if (filteredValues.Count() == 2)
        {
            var first = filteredValues[0];
            var second = filteredValues[1];
            if (second.IsMonthly && first.IsYearly)
            {
                result = DriveStrings.OSS_BuyAnnualPlan;
            }
        }

        return result;
    }
}
