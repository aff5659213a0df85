/*
 * A multi-binding converter that reports whether a separator sits directly next to the selected
 * plan period in the period list. It expects values in the order selected period, period list,
 * separator. Any other shape returns Binding.DoNothing, so the target keeps its value.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Controls.Dialogs.OneStep.LicenseDuration
{
    public class SelectedItemPositionToBooleanConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is PlanPeriodData selectedPeriod)
            {
                if (values[1] is List<object> planPeriods)
                {
                    if (values[2] is SeparatorViewModel separator)
                    {
                        var selected = planPeriods.IndexOf(selectedPeriod);
                        var current = planPeriods.IndexOf(separator);

                        // Example: in [P0, S, P1, S, P2] with P1 selected (index 2), the
                        // separators at 1 and 3 both give true. With P0 selected, only the one at
                        // 1 does.
                        if (Math.Abs(selected - current) == 1)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            return Binding.DoNothing;
        }
    }
}
