namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    using System.Windows;
    using System.Windows.Data;

    using QuareFen;

    /// <summary>
    /// Defines a layout part
    /// </summary>
    public class LayoutPartDefinition : FrameworkContentElement
    {
        /// <summary>
        /// Identifies the MinWidth dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty MinWidthProperty 
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("MinWidth", typeof(double), typeof(LayoutPartDefinition),
                new PropertyMetadata(double.NegativeInfinity, new PropertyChangedCallback(OnMinWidthPropertyChanged)));
        
        /// <summary>
        /// Gets or sets the minimum width of the element.
        /// </summary>
        /// <value>The minimum width of the element.</value>
        public double MinWidth
        {
            get => (double)GetValue(MinWidthProperty);
            set => SetValue(MinWidthProperty, value);
        }

        private static void OnMinWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Width is clamped up here because its coerce callback is not re-run when MinWidth
            // changes; without this a part could keep a width below the new minimum. The assigned
            // value still passes through OnWidthValueCoerce.
            var layoutPartDefinition = d as LayoutPartDefinition;
            var minWidth = (double)e.NewValue;
            // With the default MinWidth of negative infinity this never fires, so unset minimums
            // leave Width untouched.
            if (DoubleUtil.LessThan(layoutPartDefinition.Width, minWidth))
            {
                layoutPartDefinition.Width = minWidth;
            }
        }

        /// <summary>
        /// Identifies the MinHeight dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty MinHeightProperty 
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("MinHeight", typeof(double), typeof(LayoutPartDefinition),
                new PropertyMetadata(double.NegativeInfinity, new PropertyChangedCallback(OnMinHeightPropertyChanged)));

        /// <summary>
        /// Gets or sets the minimum height of the element.
        /// </summary>
        /// <value>The minimum height of the element.</value>
        public double MinHeight
        {
            get => (double)GetValue(MinHeightProperty);
            set => SetValue(MinHeightProperty, value);
        }

        private static void OnMinHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This mirrors the MinWidth handler. Height is pushed up to the new minimum, and the
            // assigned value is coerced again.
            var layoutPartDefinition = d as LayoutPartDefinition;
            var minHeight = (double)e.NewValue;
            if (DoubleUtil.LessThan(layoutPartDefinition.Height, minHeight))
            {
                layoutPartDefinition.Height = minHeight;
            }
        }

        /// <summary>
        /// Identifies the MaxWidth dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty MaxWidthProperty 
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("MaxWidth", typeof(double), typeof(LayoutPartDefinition),
                new PropertyMetadata(double.PositiveInfinity, new PropertyChangedCallback(OnMaxWidthPropertyChanged)));

        /// <summary>
        /// Gets or sets the maximum width of the element.
        /// </summary>
        /// <value>The maximum width of the element.</value>
        public double MaxWidth
        {
            get => (double)GetValue(MaxWidthProperty);
            set => SetValue(MaxWidthProperty, value);
        }

        private static void OnMaxWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This raises no error when MaxWidth is set below MinWidth. The coerce step applies
            // MinWidth first and MaxWidth last, so in that case MaxWidth wins. For example, with
            // Min 200 and Max 150, a width of 100 becomes 150.
            var layoutPartDefinition = d as LayoutPartDefinition;
            var maxWidth = (double)e.NewValue;
            if (DoubleUtil.GreaterThan(layoutPartDefinition.Width, maxWidth))
            {
                layoutPartDefinition.Width = maxWidth;
            }
        }

        /// <summary>
        /// Identifies the MaxHeight dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty MaxHeightProperty 
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("MaxHeight", typeof(double), typeof(LayoutPartDefinition),
                new PropertyMetadata(double.PositiveInfinity, new PropertyChangedCallback(OnMaxHeightPropertyChanged)));

        /// <summary>
        /// Gets or sets the maximum height of the element.
        /// </summary>
        /// <value>The maximum height of the element.</value>
        public double MaxHeight
        {
            get => (double)GetValue(MaxHeightProperty);
            set => SetValue(MaxHeightProperty, value);
        }

        private static void OnMaxHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Height is pulled down to the new maximum. MaxHeight wins over MinHeight in coercion
            // in the same way as for width.
            var layoutPartDefinition = d as LayoutPartDefinition;
            var maxHeight = (double)e.NewValue;
            if (DoubleUtil.GreaterThan(layoutPartDefinition.Height, maxHeight))
            {
                layoutPartDefinition.Height = maxHeight;
            }
        }

        /// <summary>
        /// Identifies the Width dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty WidthProperty 
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("Width", typeof(double), typeof(LayoutPartDefinition),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null,
                    new CoerceValueCallback(OnWidthValueCoerce), false, UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Gets or sets the width of the element.
        /// </summary>
        /// <value>The width of the element.</value>
        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        /// <summary>
        /// The coercion order is: the -1 sentinel, then MinWidth, then MaxWidth, then the floor at
        /// zero. The later steps override the earlier ones, so the result is always a non-negative,
        /// non-NaN number. NaN passes both DoubleUtil comparisons and is only caught by the last
        /// check.
        /// </summary>
        private static object OnWidthValueCoerce(DependencyObject d, object baseValue)
        {
            var width = (double)baseValue;
            var layoutPartDefinition = d as LayoutPartDefinition;
            // The -1 sentinel asks for the expanded width. It is replaced only when
            // MinExpandedWidth has been set. Otherwise -1 falls through and ends up as MinWidth or
            // 0. For example, with MinExpandedWidth 300 and MaxWidth 250, the result is 250.
            if (width == -1.0 && layoutPartDefinition.MinExpandedWidth != double.NegativeInfinity)
            {
                width = layoutPartDefinition.MinExpandedWidth;
            }

            if (DoubleUtil.LessThan(width, layoutPartDefinition.MinWidth))
            {
                width = layoutPartDefinition.MinWidth;
            }

            if (DoubleUtil.GreaterThan(width, layoutPartDefinition.MaxWidth))
            {
                width = layoutPartDefinition.MaxWidth;
            }

            // This floor stops a negative MinWidth or MaxWidth from producing a negative width.
            if (DoubleUtil.LessThan(width, 0) || double.IsNaN(width))
            {
                width = 0;
            }

            return width;
        }


        /// <summary>
        /// Identifies the Height dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty HeightProperty 
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("Height", typeof(double), typeof(LayoutPartDefinition),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null,
                    new CoerceValueCallback(OnHeightValueCoerce), false, UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Gets or sets the height of the element.
        /// </summary>
        /// <value>The height of the element.</value>
        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        /// <summary>
        /// This uses the same order as width coercion but has no -1 sentinel, so a height of -1 is
        /// clamped to MinHeight or 0.
        /// </summary>
        private static object OnHeightValueCoerce(DependencyObject d, object baseValue)
        {
            var height = (double)baseValue;
            var layoutPartDefinition = d as LayoutPartDefinition;
            
            if (DoubleUtil.LessThan(height, layoutPartDefinition.MinHeight))
            {
                height = layoutPartDefinition.MinHeight;
            }

            if (DoubleUtil.GreaterThan(height, layoutPartDefinition.MaxHeight))
            {
                height = layoutPartDefinition.MaxHeight;
            }

            if (DoubleUtil.LessThan(height, 0) || double.IsNaN(height))
            {
                height = 0;
            }

            return height;
        }

        /// <summary>
        /// Identifies the AutoWidth dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty AutoWidthProperty
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("AutoWidth", typeof(bool), typeof(LayoutPartDefinition),
                new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether width of box is set automatically.
        /// </summary>
        /// <value>
        ///   <c>true</c> if width should be adjusted automatically; otherwise, <c>false</c>.
        /// </value>
        public bool AutoWidth
        {
            get => (bool)GetValue(AutoWidthProperty);
            set => SetValue(AutoWidthProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="AutoHeight"/> dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty AutoHeightProperty
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("AutoHeight", typeof(bool), typeof(LayoutPartDefinition),
                new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether height of box is set automatically.
        /// </summary>
        /// <value>
        ///   <c>true</c> if height should be adjusted automatically; otherwise, <c>false</c>. The default value is false.
        /// </value>
        public bool AutoHeight
        {
            get => (bool)GetValue(AutoHeightProperty);
            set => SetValue(AutoHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the width the element takes when its width is set to -1.
        /// </summary>
        /// <value>The minimum expanded width of the element.</value>
        public double MinExpandedWidth
        {
            // The default of negative infinity marks this as unset, and OnWidthValueCoerce tests
            // for that exact value.
            get => (double)GetValue(MinExpandedWidthProperty);
            set => SetValue(MinExpandedWidthProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="MinExpandedWidth"/> dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty MinExpandedWidthProperty
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("MinExpandedWidth", typeof(double), typeof(LayoutPartDefinition),
                new PropertyMetadata(double.NegativeInfinity));

        /// <summary>
        /// Gets or sets the maximum width of the element that it will still be collapsed to .
        /// </summary>
        /// <value>The fixed width of the collapsed element.</value>
        public double MaxCompactWidth
        {
            // Nothing in these files reads this value.
            get => (double)GetValue(MaxCompactWidthProperty);
            set => SetValue(MaxCompactWidthProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="MaxCompactWidth"/> dependency property
        /// </summary>
#pragma warning disable 3003, 1591
        public static readonly DependencyProperty MaxCompactWidthProperty
#pragma warning restore 3003, 1591
            = DependencyProperty.Register("MaxCompactWidth", typeof(double), typeof(LayoutPartDefinition),
                new PropertyMetadata(double.NegativeInfinity));



    }
}
