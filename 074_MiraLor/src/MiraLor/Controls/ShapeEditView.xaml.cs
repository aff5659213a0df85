/*
 * Hosts the tabbed shape editor, exposing fill, stroke, effects, picture, text, chart and layout
 * view models plus host-supplied UI elements as dependency properties for the XAML to bind. It
 * keeps the current section valid. When Picture, SizeAndLayout or Effects is cleared while its
 * section is current, CurrentShapeOptions falls back to FillAndStroke. The tab event handlers
 * likewise send selection back to the first tab when the selected tab is, or becomes, invisible.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    public partial class ShapeEditView : UserControl
    {
        /// <summary>
        /// Defaults to FillAndStroke and binds two-way, so a bound source both selects the current
        /// section and follows changes made here.
        /// </summary>
        public static readonly DependencyProperty CurrentShapeOptionsProperty = DependencyProperty.Register(nameof(CurrentShapeOptions),
            typeof(ShapeOptions), typeof(ShapeEditView), new FrameworkPropertyMetadata(ShapeOptions.FillAndStroke, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Two-way int by default, starting at 0.
        /// </summary>
        public static readonly DependencyProperty RadTabIndexProperty = DependencyProperty.Register(nameof(RadTabIndex), 
            typeof(int), typeof(ShapeEditView), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ShapeOptions CurrentShapeOptions
        {
            get => (ShapeOptions)GetValue(CurrentShapeOptionsProperty);
            // Setting through this wrapper coerces a Picture request to FillAndStroke while no
            // picture editor is present. For example, with Picture null, assigning Picture stores
            // FillAndStroke; any other value passes through unchanged.
            set => SetValue(CurrentShapeOptionsProperty, Picture == null && value == ShapeOptions.Picture ? ShapeOptions.FillAndStroke : value);
        }

        public int RadTabIndex
        {
            get => (int)GetValue(RadTabIndexProperty);
            set => SetValue(RadTabIndexProperty, value);
        }

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill),
            typeof(ShapeFillViewModel), typeof(ShapeEditView));
        public ShapeFillViewModel Fill
        {
            get => GetValue(FillProperty) as ShapeFillViewModel;
            set => SetValue(FillProperty, value);
        }

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke),
            typeof(ShapeStrokeViewModel), typeof(ShapeEditView));
        public ShapeStrokeViewModel Stroke
        {
            get => GetValue(StrokeProperty) as ShapeStrokeViewModel;
            set => SetValue(StrokeProperty, value);
        }

        /// <summary>
        /// Registered with SizeAndLayoutChanged, so clearing it moves the view off the
        /// size-and-layout section.
        /// </summary>
        public static readonly DependencyProperty SizeAndLayoutProperty = DependencyProperty.Register(nameof(SizeAndLayout),
            typeof(IShapeSheetEdit), typeof(ShapeEditView), new PropertyMetadata(SizeAndLayoutChanged));
        public IShapeSheetEdit SizeAndLayout
        {
            get => GetValue(SizeAndLayoutProperty) as IShapeSheetEdit;
            set => SetValue(SizeAndLayoutProperty, value);
        }

        /// <summary>
        /// Caller-supplied UI elements, like Size and Layout below, for the XAML to place inside
        /// the view.
        /// </summary>
        public static readonly DependencyProperty SizeAndLayoutAdditionalPanelProperty = DependencyProperty.Register(nameof(SizeAndLayoutAdditionalPanel),
            typeof(UIElement), typeof(ShapeEditView));
        public UIElement SizeAndLayoutAdditionalPanel
        {
            get => GetValue(SizeAndLayoutAdditionalPanelProperty) as UIElement;
            set => SetValue(SizeAndLayoutAdditionalPanelProperty, value);
        }

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(nameof(Size),
            typeof(UIElement), typeof(ShapeEditView));
        public UIElement Size
        {
            get => GetValue(SizeProperty) as UIElement;
            set => SetValue(SizeProperty, value);
        }

        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(nameof(Layout),
            typeof(UIElement), typeof(ShapeEditView));
        public UIElement Layout
        {
            get => GetValue(LayoutProperty) as UIElement;
            set => SetValue(LayoutProperty, value);
        }

        /// <summary>
        /// Runs on every Picture change but acts only when the new value is null and the Picture
        /// section is current. It then switches to FillAndStroke, so the view is not left on a
        /// section with no editor behind it.
        /// </summary>
        private static void PictureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null && d is ShapeEditView sv)
            {
                if (sv.CurrentShapeOptions == ShapeOptions.Picture)
                {
                    sv.CurrentShapeOptions = ShapeOptions.FillAndStroke;
                }
            }
        }
        /// <summary>
        /// Same fallback as PictureChanged, applied to the SizeAndLayout section.
        /// </summary>
        private static void SizeAndLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null && d is ShapeEditView sv)
            {
                if (sv.CurrentShapeOptions == ShapeOptions.SizeAndLayout)
                {
                    sv.CurrentShapeOptions = ShapeOptions.FillAndStroke;
                }
            }
        }

        /// <summary>
        /// PictureChanged keeps CurrentShapeOptions off Picture once this becomes null.
        /// </summary>
        public static readonly DependencyProperty PictureProperty = DependencyProperty.Register(nameof(Picture),
            typeof(IPictureEdit), typeof(ShapeEditView), new PropertyMetadata(PictureChanged));
        public IPictureEdit Picture
        {
            get => GetValue(PictureProperty) as IPictureEdit;
            set => SetValue(PictureProperty, value);
        }

        /// <summary>
        /// Same fallback again, for the Effects section when its view model is cleared.
        /// </summary>
        private static void EffectsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null && d is ShapeEditView sv)
            {
                if (sv.CurrentShapeOptions == ShapeOptions.Effects)
                {
                    sv.CurrentShapeOptions = ShapeOptions.FillAndStroke;
                }
            }
        }

        public static readonly DependencyProperty EffectsProperty = DependencyProperty.Register(nameof(Effects),
            typeof(ShapeEffectsViewModel), typeof(ShapeEditView), new PropertyMetadata(EffectsChanged));
        public ShapeEffectsViewModel Effects
        {
            get => GetValue(EffectsProperty) as ShapeEffectsViewModel;
            set => SetValue(EffectsProperty, value);
        }

        /// <summary>
        /// Text fill and stroke reuse the shape fill and stroke view model types.
        /// </summary>
        public static readonly DependencyProperty TextFillProperty = DependencyProperty.Register(nameof(TextFill),
            typeof(ShapeFillViewModel), typeof(ShapeEditView));

        public ShapeFillViewModel TextFill
        {
            get => GetValue(TextFillProperty) as ShapeFillViewModel;
            set => SetValue(TextFillProperty, value);
        }

        public static readonly DependencyProperty TextStrokeProperty = DependencyProperty.Register(
            nameof(TextStroke), typeof(ShapeStrokeViewModel), typeof(ShapeEditView));
        public ShapeStrokeViewModel TextStroke
        {
            get => GetValue(TextStrokeProperty) as ShapeStrokeViewModel;
            set => SetValue(TextStrokeProperty, value);
        }

        public static readonly DependencyProperty ChartPropertiesProperty = DependencyProperty.Register(
            nameof(ChartProperties), typeof(ChartPropertiesViewModel), typeof(ShapeEditView));

        public ChartPropertiesViewModel ChartProperties
        {
            get => GetValue(ChartPropertiesProperty) as ChartPropertiesViewModel;
            set => SetValue(ChartPropertiesProperty, value);
        }

        public ShapeEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When the tab that becomes hidden is the selected one, selection jumps back to index 0,
        /// so the control is not left showing an invisible tab.
        /// </summary>
        private void TabItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The pattern matches only a boxed false, so a tab becoming visible, or a non-bool
            // value, does nothing. HasItems avoids setting SelectedIndex on an empty control.
            if (e.NewValue is bool and false &&
                TabControl.HasItems &&
                TabControl.SelectedItem == sender)
            {
                TabControl.SelectedIndex = 0; // Fill tab
            }
        }

        /// <summary>
        /// Covers the opposite order, where a tab is selected while it is already invisible; that
        /// selection is replaced by index 0.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // MSTabControl integration (Effects tab being added, then opened)
            if (TabControl.SelectedItem is TabItem { IsVisible: false })
            {
                TabControl.SelectedIndex = 0; // Fill tab
            }
        }
    }
}
