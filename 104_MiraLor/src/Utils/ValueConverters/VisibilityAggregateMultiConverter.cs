/*
 * Combines several Visibility bindings into one Visibility, using And by default or Or.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters;

public class VisibilityAggregateMultiConverter : BaseMultiValueConverter
{
    private const BooleanOperator DefaultBooleanOperator = BooleanOperator.And;

    public VisibilityAggregateMultiConverter()
    {
        AggregateOperator = DefaultBooleanOperator;
    }

    public BooleanOperator AggregateOperator { get; set; }

    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var result = Visibility.Collapsed;
        var vals = values?.OfType<Visibility>().ToList();

        // Converts only when there is at least one value and every value is a Visibility. A null
        // or empty array, or any other kind of value, returns Binding.DoNothing.
        if (vals?.Count > 0 && vals.Count == values.Length)
        {
            // Hidden counts as not visible: [Visible, Hidden] gives Collapsed under And and
            // Visible under Or. Any other operator value throws.
            switch (AggregateOperator)
            {
                case BooleanOperator.And:
                    result = vals.All(val => val == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case BooleanOperator.Or:
                    result = vals.Any(val => val == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
                    break;
                default: throw new NullReferenceException("Property 'AggregateOperator' not set.");
            }

            return result;
        }

        return Binding.DoNothing;
    }
}
