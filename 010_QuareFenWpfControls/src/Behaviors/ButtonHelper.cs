/*
 * Registers attached properties that let XAML give any element extra button appearance settings:
 * corner radius, an image moniker string, icon-only and no-states flags, icon rotation when
 * checked, disabled opacity, and mouse-over and pressed border values. The class has no change
 * callbacks and reacts to none of these values itself. A value only has an effect where a style,
 * template or code reads it back through the getters or a binding. Each property has a static Get
 * and Set pair, which is the naming XAML needs to resolve attached property syntax.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public static class ButtonHelper
    {
        /// <summary>
        /// When an element never sets this, it reads as a CornerRadius of zero on all four corners.
        /// </summary>
        public static readonly DependencyProperty BorderCornerRadiusProperty =
            DependencyProperty.RegisterAttached("BorderCornerRadius", typeof(CornerRadius), typeof(ButtonHelper),
                new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// Registered without metadata, so the default is the type default: an unset element reads
        /// null, and GetImageMoniker returns null.
        /// </summary>
        public static readonly DependencyProperty ImageMonikerProperty =
            DependencyProperty.RegisterAttached("ImageMoniker", typeof(string), typeof(ButtonHelper));

        /// <summary>
        /// Also has no metadata, so an unset element reads false, the bool default.
        /// </summary>
        public static readonly DependencyProperty IconOnlyProperty =
            DependencyProperty.RegisterAttached("IconOnly", typeof(bool), typeof(ButtonHelper));

        /// <summary>
        /// The explicit false default matches what the type default would give; it does not change
        /// behaviour.
        /// </summary>
        public static readonly DependencyProperty NoStatesProperty =
            DependencyProperty.RegisterAttached("NoStates", typeof(bool), typeof(ButtonHelper),
                new PropertyMetadata(false));

        public static readonly DependencyProperty RotateIconCheckedStateProperty =
            DependencyProperty.RegisterAttached("RotateIconCheckedState", typeof(bool), typeof(ButtonHelper), new PropertyMetadata(false));

        /// <summary>
        /// An element that sets nothing reads half opacity, 0.5.
        /// </summary>
        public static readonly DependencyProperty DisabledOpacityProperty =
            DependencyProperty.RegisterAttached("DisabledOpacity", typeof(double), typeof(ButtonHelper),
                new PropertyMetadata(0.5));

        /// <summary>
        /// Brushes.Black is a shared frozen brush, so this default cannot be modified in place; set
        /// a new brush instead.
        /// </summary>
        public static readonly DependencyProperty MouseOverBorderBrushProperty =
            DependencyProperty.RegisterAttached("MouseOverBorderBrush", typeof(Brush), typeof(ButtonHelper),
                new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty PressedBorderBrushProperty =
            DependencyProperty.RegisterAttached("PressedBorderBrush", typeof(Brush), typeof(ButtonHelper),
                new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Thickness(2) is uniform, so the default is 2 on the left, top, right and bottom.
        /// </summary>
        public static readonly DependencyProperty PressedBorderThicknessProperty =
            DependencyProperty.RegisterAttached("PressedBorderThickness", typeof(Thickness), typeof(ButtonHelper),
                new PropertyMetadata(new Thickness(2)));


        /// <summary>
        /// Like every setter here, this stores a local value that overrides the default and style
        /// values for that element.
        /// </summary>
        public static void SetRotateIconCheckedState(DependencyObject obj, bool value) =>
            obj.SetValue(RotateIconCheckedStateProperty, value);

        public static bool GetRotateIconCheckedState(DependencyObject obj) =>
            (bool)obj.GetValue(RotateIconCheckedStateProperty);

        public static double GetDisabledOpacity(DependencyObject obj) =>
            (double)obj.GetValue(DisabledOpacityProperty);

        public static void SetDisabledOpacity(DependencyObject obj, double value) =>
            obj.SetValue(DisabledOpacityProperty, value);

        public static bool GetNoStates(DependencyObject obj) =>
            (bool)obj.GetValue(NoStatesProperty);

        public static void SetNoStates(DependencyObject obj, bool value) =>
            obj.SetValue(NoStatesProperty, value);


        public static CornerRadius GetBorderCornerRadius(DependencyObject obj) =>
            (CornerRadius)obj.GetValue(BorderCornerRadiusProperty);

        public static void SetBorderCornerRadius(DependencyObject obj, CornerRadius value) =>
            obj.SetValue(BorderCornerRadiusProperty, value);

        /// <summary>
        /// GetValue returns object, so the cast unboxes it; a null element throws before any value
        /// is read.
        /// </summary>
        public static bool GetIconOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(IconOnlyProperty);
        }

        public static void SetIconOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(IconOnlyProperty, value);
        }

        public static string GetImageMoniker(DependencyObject obj)
        {
            return (string)obj.GetValue(ImageMonikerProperty);
        }

        public static void SetImageMoniker(DependencyObject obj, string value)
        {
            obj.SetValue(ImageMonikerProperty, value);
        }

        public static Brush GetMouseOverBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(MouseOverBorderBrushProperty);
        }

        public static void SetMouseOverBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(MouseOverBorderBrushProperty, value);
        }

        public static Brush GetPressedBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(PressedBorderBrushProperty);
        }

        public static void SetPressedBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(PressedBorderBrushProperty, value);
        }

        public static Thickness GetPressedBorderThickness(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(PressedBorderThicknessProperty);
        }

        public static void SetPressedBorderThickness(DependencyObject obj, Thickness value)
        {
            obj.SetValue(PressedBorderThicknessProperty, value);
        }
    }
}
