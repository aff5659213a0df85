/*
 * Describes one part of a layout: its Width and Height, bounds on each, two auto flags and two
 * width thresholds for expanded and compact states. Width and Height are dependency properties
 * that bind two-way by default. Each write goes through a coerce callback that first clamps the
 * value into the Min/Max range and then forces it to be non-negative. When a bound itself changes,
 * its change callback assigns Width or Height again, so the existing size is pulled back inside
 * the new range. Width also has a special base value of -1, which is replaced by MinExpandedWidth
 * when that property is set.
 */
using System.Windows;
using System.Windows.Data;
using QuareFen.Wpf.Windows.FrameworkFork;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    /// <summary>
    /// Derives from FrameworkContentElement, so instances can sit in a panel's logical tree without
    /// being visual children; MainLayoutPanel lists them among its logical children.
    /// </summary>
    public class LayoutPartDefinition : FrameworkContentElement
    {
        /// <summary>
        /// The default of negative infinity means there is no lower bound until MinWidth is set.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register(
            nameof(MinWidth),
            typeof(double),
            typeof(LayoutPartDefinition),
            new PropertyMetadata(double.NegativeInfinity, OnMinWidthPropertyChanged));

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        /// <summary>
        /// Raising MinWidth above the current Width assigns Width the new minimum, which then
        /// passes through OnWidthValueCoerce. Lowering MinWidth leaves Width unchanged. If a
        /// two-way binding is attached to Width, as it is by default, the binding source receives
        /// the adjusted value.
        /// </summary>
        private static void OnMinWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LayoutPartDefinition;
            var minWidth = (double) e.NewValue;

            if (DoubleUtil.LessThan(item.Width, minWidth))
            {
                item.Width = minWidth;
            }
        }

        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register(
            nameof(MinHeight),
            typeof(double),
            typeof(LayoutPartDefinition),
            new PropertyMetadata(double.NegativeInfinity, OnMinHeightPropertyChanged));

        public double MinHeight
        {
            get { return (double)GetValue(MinHeightProperty); }
            set { SetValue(MinHeightProperty, value); }
        }

        /// <summary>
        /// Raising MinHeight above the current Height works the same way: Height is set to the new
        /// minimum and re-coerced.
        /// </summary>
        private static void OnMinHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LayoutPartDefinition;
            var minHeight = (double) e.NewValue;

            if (DoubleUtil.LessThan(item.Height, minHeight))
            {
                item.Height = minHeight;
            }
        }

        /// <summary>
        /// The default of positive infinity leaves Width unbounded above until MaxWidth is set.
        /// </summary>
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register(
            nameof(MaxWidth),
            typeof(double),
            typeof(LayoutPartDefinition),
            new PropertyMetadata(double.PositiveInfinity, OnMaxWidthPropertyChanged));

        public double MaxWidth
        {
            get { return (double) GetValue(MaxWidthProperty); }

            set { SetValue(MaxWidthProperty, value); }
        }

        /// <summary>
        /// Lowering MaxWidth below the current Width shrinks Width to the new maximum; raising it
        /// leaves Width where it is.
        /// </summary>
        private static void OnMaxWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LayoutPartDefinition;
            var maxWidth = (double) e.NewValue;

            if (DoubleUtil.GreaterThan(item.Width, maxWidth))
            {
                item.Width = maxWidth;
            }
        }

        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register(
            nameof(MaxHeight),
            typeof(double),
            typeof(LayoutPartDefinition),
            new PropertyMetadata(double.PositiveInfinity, OnMaxHeightPropertyChanged));

        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }

            set { SetValue(MaxHeightProperty, value); }
        }

        /// <summary>
        /// Lowering MaxHeight below the current Height shrinks Height to the new maximum.
        /// </summary>
        private static void OnMaxHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LayoutPartDefinition;
            var maxHeight = (double) e.NewValue;

            if (DoubleUtil.GreaterThan(item.Height, maxHeight))
            {
                item.Height = maxHeight;
            }
        }

        /// <summary>
        /// Default 0, two-way binding by default, no change callback, animation allowed, and bound
        /// sources update on every change rather than on lost focus.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width",
            typeof(double),
            typeof(LayoutPartDefinition),
            new FrameworkPropertyMetadata(
                0d,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null,
                OnWidthValueCoerce,
                false,
                UpdateSourceTrigger.PropertyChanged));

        public double Width
        {
            get { return (double) GetValue(WidthProperty); }

            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Returns the value that is actually stored. The steps run in a fixed order: substitute
        /// for the -1 base value, raise to MinWidth, lower to MaxWidth, then replace anything
        /// negative or NaN with 0. Because MaxWidth is applied after MinWidth, MaxWidth wins when
        /// the two conflict. For example, with MinWidth 300 and MaxWidth 200, a value of 100
        /// becomes 300 and then 200.
        /// </summary>
        private static object OnWidthValueCoerce(DependencyObject d, object baseValue)
        {
            var value = (double)baseValue;
            var item = d as LayoutPartDefinition;

            // The -1 check is exact. With MinExpandedWidth 200, MinWidth 100 and MaxWidth 400, a
            // -1 becomes 200. If MinExpandedWidth is unset, the -1 passes through and ends up as 0
            // in the final step.
            if (value == -1 && item.MinExpandedWidth != double.NegativeInfinity)
            {
                // Width is not explicitly set, so return MinExpandedWidth
                value = item.MinExpandedWidth;
            }

            if (DoubleUtil.LessThan(value, item.MinWidth))
            {
                value = item.MinWidth;
            }
            if (DoubleUtil.GreaterThan(value, item.MaxWidth))
            {
                value = item.MaxWidth;
            }

            // no negative values
            if (DoubleUtil.LessThan(value, 0) || double.IsNaN(value))
            {
                // This step runs last, so it also overrides a negative bound; for example,
                // MaxWidth -5 results in 0.
                value = 0;
            }

            return value;
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height",
            typeof(double),
            typeof(LayoutPartDefinition),
            new FrameworkPropertyMetadata(
                0d,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null,
                OnHeightValueCoerce,
                false,
                UpdateSourceTrigger.PropertyChanged));

        public double Height
        {
            get { return (double) GetValue(HeightProperty); }

            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Works like OnWidthValueCoerce but has no -1 substitution: raise to MinHeight, lower to
        /// MaxHeight, then map negative or NaN to 0.
        /// </summary>
        private static object OnHeightValueCoerce(DependencyObject d, object baseValue)
        {
            var value = (double)baseValue;
            var item = d as LayoutPartDefinition;

            if (DoubleUtil.LessThan(value, item.MinHeight))
            {
                value = item.MinHeight;
            }
            if (DoubleUtil.GreaterThan(value, item.MaxHeight))
            {
                value = item.MaxHeight;
            }

            // no negative values
            if (DoubleUtil.LessThan(value, 0) || double.IsNaN(value))
            {
                value = 0;
            }

            return value;
        }

        /// <summary>
        /// Plain flags with no callback, so changing them does not re-coerce Width or Height.
        /// </summary>
        public static readonly DependencyProperty AutoWidthProperty = DependencyProperty.Register(
            nameof(AutoWidth),
            typeof(bool),
            typeof(LayoutPartDefinition),
            new PropertyMetadata(false));

        public bool AutoWidth
        {
            get { return (bool) GetValue(AutoWidthProperty); }
            set { SetValue(AutoWidthProperty, value); }
        }

        public static readonly DependencyProperty AutoHeightProperty = DependencyProperty.Register(
            nameof(AutoHeight),
            typeof(bool),
            typeof(LayoutPartDefinition),
            new PropertyMetadata(false));

        public bool AutoHeight
        {
            get { return (bool) GetValue(AutoHeightProperty); }
            set { SetValue(AutoHeightProperty, value); }
        }

        /// <summary>
        /// Only read by OnWidthValueCoerce for a -1 base value. It has no change callback, so
        /// changing it later does not recompute a Width that is already stored.
        /// </summary>
        public static readonly DependencyProperty MinExpandedWidthProperty =
            DependencyProperty.Register(
                nameof(MinExpandedWidth),
                typeof(double),
                typeof(LayoutPartDefinition),
                new PropertyMetadata(double.NegativeInfinity));

        public double MinExpandedWidth
        {
            get { return (double) GetValue(MinExpandedWidthProperty); }
            set { SetValue(MinExpandedWidthProperty, value); }
        }

        /// <summary>
        /// Negative infinity by default, with no change callback; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty MaxCompactWidthProperty =
            DependencyProperty.Register(
                nameof(MaxCompactWidth),
                typeof(double),
                typeof(LayoutPartDefinition),
                new PropertyMetadata(double.NegativeInfinity));

        public double MaxCompactWidth
        {
            get { return (double) GetValue(MaxCompactWidthProperty); }
            set { SetValue(MaxCompactWidthProperty, value); }
        }
    }
}
