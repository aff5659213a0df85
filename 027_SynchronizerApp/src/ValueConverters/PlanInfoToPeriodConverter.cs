/*
 * Puts a plan's formatted price into the month or year label. Monthly is checked first, so a plan
 * flagged both ways gets the monthly text.
 */
using System;
using System.Globalization;

using QuareFen.Wpf.Converters;
using Synchronizer.Localization.Resources;
using SynchronizerApp.Upgrade.ViewModels;

namespace SynchronizerApp.ValueConverters;

public class PlanInfoToPeriodConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Starting empty means non-plan input, or a plan that is neither monthly nor yearly,
        // yields an empty string.
        var result = string.Empty;
        if (value is TelreZoPlanInfo planInfo)
        {
            if (planInfo.IsMonthly)
            {
                result = string.Format(DriveStrings.OSS_MonthLabel, planInfo.FormattedPrice);
            }
            else if (planInfo.IsYearly)
            {
                result = string.Format(DriveStrings.OSS_YearLabel, planInfo.FormattedPrice);
            }
        }

        return result;
    }
}
