/*
 * Combines several bound boolean values into one result with a logical And or Or, either as a
 * plain bool or as one of two Visibility values. Both converters run the same guard and fold. A
 * null or empty input, an unset AggregateOperator or any single non-bool value skips the fold and
 * yields false, which the second class maps to FalseVisibility.
 */
using System;
using System.Globalization;
using System.Linq;
using MiraLor.Utils.ValueConverters;

namespace OfficeSuite.Organizer.Wpf.Converters
{
    public class BooleanAggregateConverter : BaseMultiValueConverter
    {
        public BooleanOperator? AggregateOperator
        {
            get;
            set;
        }

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var returnVal = false;

            // The Length check matters because Aggregate without a seed throws on an empty
            // sequence.
            if (values != null &&
                AggregateOperator != null &&
                values.Length > 0 &&
                values.All(v => v is bool))
            {
                var boolValues = values.Cast<bool>();

                switch (AggregateOperator.Value)
                {
                    case BooleanOperator.And:
                        // Folds left to right, so [true, false, true] gives false here and true in
                        // the Or case.
                        returnVal = boolValues.Aggregate((aggregated, nextValue) => aggregated && nextValue);

                        break;
                    case BooleanOperator.Or:
                        returnVal = boolValues.Aggregate((aggregated, nextValue) => aggregated || nextValue);

                        break;
                    default:
                        // Null is already excluded by the guard, so this is reached only for an
                        // operator value other than And and Or.
                        throw new NullReferenceException("Property 'AggregateOperator' not set.");
                }
            }
            return returnVal;
        }
    }
    public class BooleanAggregateToVisibilityMultiConverter : BaseMultiValueConverter
    {
        public BooleanOperator? AggregateOperator
        {
            get;
            set;
        }

        /// <summary>
        /// Not initialized, so it keeps the enum default, Visible.
        /// </summary>
        public System.Windows.Visibility TrueVisibility
        {
            get;
            set;
        }

        public System.Windows.Visibility FalseVisibility
        {
            get;
            set;
        } = System.Windows.Visibility.Collapsed;

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var returnVal = false;

            if (values != null &&
                AggregateOperator != null &&
                values.Length > 0 &&
                values.All(v => v is bool))
            {
                var boolValues = values.Cast<bool>();

                switch (AggregateOperator.Value)
                {
                    case BooleanOperator.And:
                        returnVal = boolValues.Aggregate((aggregated, nextValue) => aggregated && nextValue);

                        break;
                    case BooleanOperator.Or:
                        returnVal = boolValues.Aggregate((aggregated, nextValue) => aggregated || nextValue);

                        break;
                    default:
                        throw new NullReferenceException("Property 'AggregateOperator' not set.");
                }
            }

            // A failed guard also lands here with false, so unusable input shows FalseVisibility,
            // which is Collapsed unless set.
            return returnVal ? TrueVisibility : FalseVisibility;
        }
    }
}
