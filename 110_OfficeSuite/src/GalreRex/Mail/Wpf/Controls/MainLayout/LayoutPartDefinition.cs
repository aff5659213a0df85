/*
 * Describes the size of one layout part as dependency properties: a width and height kept inside
 * min/max bounds, and flags that let either axis follow the content's measured size. Coercion
 * clamps Width and Height whenever they are set, and the min/max change callbacks pull an existing
 * Width or Height inside a newly set bound. Width and Height bind two-way and push to their source
 * on every change, so a bound source follows sizes set by layout fitting or thumb drags.
 */
using GalreRex.Framework;
using System.Windows;
using System.Windows.Data;

namespace GalreRex.Mail.Wpf.Controls.MainLayout
{
    /// <summary>
    /// Being a FrameworkContentElement, a definition can carry attached properties such as the part
    /// type and take part in bindings without being a visual.
    /// </summary>
    public class LayoutPartDefinition : FrameworkContentElement
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to negative infinity, which leaves only the clamp of Width at 0 as a lower
        /// bound.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register(
            "MinWidth", typeof(double), typeof(LayoutPartDefinition), new PropertyMetadata(double.NegativeInfinity,
                OnMinWidthPropertyChanged));

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        /// <summary>
        /// Raising the minimum above the current Width lifts Width to it; for example, Width 100
        /// with a new MinWidth of 150 gives 150. Lowering the minimum leaves Width unchanged.
        /// </summary>
        private static void OnMinWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutPartDefinition = d as LayoutPartDefinition;
            var newMinWidth = (double)e.NewValue;
            if (DoubleUtil.LessThan(layoutPartDefinition.Width, newMinWidth))
            {
                layoutPartDefinition.Width = newMinWidth;
            }
        }

        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register(
            "MinHeight", typeof(double), typeof(LayoutPartDefinition), new PropertyMetadata(double.NegativeInfinity,
                OnMinHeightPropertyChanged));

        public double MinHeight
        {
            get { return (double)GetValue(MinHeightProperty); }
            set { SetValue(MinHeightProperty, value); }
        }

        /// <summary>
        /// Same rule as for MinWidth, applied to Height.
        /// </summary>
        private static void OnMinHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutPartDefinition = d as LayoutPartDefinition;
            var newMineHeight = (double)e.NewValue;
            if (DoubleUtil.LessThan(layoutPartDefinition.Height, newMineHeight))
            {
                layoutPartDefinition.Height = newMineHeight;
            }
        }

        /// <summary>
        /// Defaults to positive infinity, so Width has no upper bound until one is set.
        /// </summary>
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register(
            "MaxWidth", typeof(double), typeof(LayoutPartDefinition), new PropertyMetadata(double.PositiveInfinity,
                OnMaxWidthPropertyChanged));

        public double MaxWidth
        {
            get { return (double)GetValue(MaxWidthProperty); }
            set { SetValue(MaxWidthProperty, value); }
        }

        /// <summary>
        /// Lowering the maximum below the current Width pulls Width down to it; raising the maximum
        /// leaves Width as it is.
        /// </summary>
        private static void OnMaxWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutPartDefinition = d as LayoutPartDefinition;
            var newMaxWidth = (double)e.NewValue;
            if (DoubleUtil.GreaterThan(layoutPartDefinition.Width, newMaxWidth))
            {
                layoutPartDefinition.Width = newMaxWidth;
            }
        }

        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register(
            "MaxHeight", typeof(double), typeof(LayoutPartDefinition), new PropertyMetadata(double.PositiveInfinity,
                OnMaxHeightPropertyChanged));

        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }

        private static void OnMaxHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutPartDefinition = d as LayoutPartDefinition;
            var newMaxHeight = (double)e.NewValue;
            if (DoubleUtil.GreaterThan(layoutPartDefinition.Height, newMaxHeight))
            {
                layoutPartDefinition.Height = newMaxHeight;
            }
        }

        /// <summary>
        /// Two-way by default with PropertyChanged updates, so a binding source receives each new
        /// width as soon as layout or a thumb drag sets it.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width", typeof(double), typeof(LayoutPartDefinition), new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null,
                OnWidthValueCoerce,
                false,
                UpdateSourceTrigger.PropertyChanged));

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Clamps in a fixed order: MinWidth, then MaxWidth, then zero. The max wins when MinWidth
        /// exceeds MaxWidth, and a negative or NaN result becomes 0. Example: with MinWidth 150 and
        /// MaxWidth 400, 500 becomes 400 and 100 becomes 150; with the default bounds, -10 becomes
        /// 0.
        /// </summary>
        private static object OnWidthValueCoerce(DependencyObject d, object baseValue)
        {
            double newWidth = (double)baseValue;
            var layoutPartDefinition = d as LayoutPartDefinition;
            if (DoubleUtil.LessThan(newWidth, layoutPartDefinition.MinWidth))
            {
                newWidth = layoutPartDefinition.MinWidth;
            }
            if (DoubleUtil.GreaterThan(newWidth, layoutPartDefinition.MaxWidth))
            {
                newWidth = layoutPartDefinition.MaxWidth;
            }
            if (DoubleUtil.LessThan(newWidth, 0) || double.IsNaN(newWidth))
                newWidth = 0;
            return newWidth;
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height", typeof(double), typeof(LayoutPartDefinition), new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null,
                OnHeightValueCoerce,
                false,
                UpdateSourceTrigger.PropertyChanged));

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Uses the same clamping order as Width, applied to MinHeight, MaxHeight and zero.
        /// </summary>
        private static object OnHeightValueCoerce(DependencyObject d, object baseValue)
        {
            double newHeight = (double)baseValue;
            var layoutPartDefinition = d as LayoutPartDefinition;
            if (DoubleUtil.LessThan(newHeight, layoutPartDefinition.MinHeight))
            {
                newHeight = layoutPartDefinition.MinHeight;
            }
            if (DoubleUtil.GreaterThan(newHeight, layoutPartDefinition.MaxHeight))
            {
                newHeight = layoutPartDefinition.MaxHeight;
            }
            if (DoubleUtil.LessThan(newHeight, 0) || double.IsNaN(newHeight))
                newHeight = 0;
            return newHeight;
        }

        /// <summary>
        /// When true, HorizontalLayout measures the part's child with unlimited width and stores
        /// the rounded desired width in Width, which fitting may then adjust.
        /// </summary>
        public static readonly DependencyProperty AutoWidthProperty =
            DependencyProperty.Register("AutoWidth", typeof(bool), typeof(LayoutPartDefinition), new PropertyMetadata(false));

        public bool AutoWidth
        {
            get { return (bool)this.GetValue(AutoWidthProperty); }
            set { this.SetValue(AutoWidthProperty, value); }
        }

        /// <summary>
        /// When true, HorizontalLayout measures the part's child with unlimited height and stores
        /// the rounded desired height in Height.
        /// </summary>
        public static readonly DependencyProperty AutoHeightProperty =
            DependencyProperty.Register("AutoHeight", typeof(bool), typeof(LayoutPartDefinition), new PropertyMetadata(false));

        public bool AutoHeight
        {
            get { return (bool)this.GetValue(AutoHeightProperty); }
            set { this.SetValue(AutoHeightProperty, value); }
        }

        #endregion
    }
}
