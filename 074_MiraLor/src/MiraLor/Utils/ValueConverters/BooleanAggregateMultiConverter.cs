using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters;

/// <summary>
/// Combines several bound flags into one bool, all of them (And, the default) or any of them (Or); where a value is not a
/// bool, or there is none, the binding leaves the target untouched.
/// </summary>
public class BooleanAggregateMultiConverter : BaseMultiValueConverter
{
    public BooleanOperator AggregateOperator { get; set; } = BooleanOperator.And;

    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var vals = values?.OfType<bool>().ToList();
        if (vals?.Count > 0 && vals.Count == values.Length)
        {
            return AggregateOperator == BooleanOperator.Or ? vals.Any(val => val) : vals.All(val => val);
        }

        return Binding.DoNothing;
    }
}
