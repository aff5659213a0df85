/*
 * Declares five attached properties for combo boxes: a drop-down width, a template for the empty
 * selection box, a toggle button style, and a popup border thickness and brush. Each has a static
 * Get and Set pair. None has a change callback, so the class only stores values on whatever object
 * they are set on. Any visual effect depends on code or templates that read them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class ComboBoxBehavior
    {
        /// <summary>
        /// Defaults to double.NaN rather than 0, so a reader can tell an unset width from a zero
        /// width. The getter's cast to double always succeeds because the registered type is
        /// double.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty =
            DependencyProperty.RegisterAttached(
            "DropDownWidth", typeof (double), typeof (ComboBoxBehavior),
            new PropertyMetadata(double.NaN));

        /// <summary>
        /// Defaults to null, meaning no template is supplied for the selection box while nothing is
        /// selected.
        /// </summary>
        public static readonly DependencyProperty EmptySelectionBoxTemplateProperty =
            DependencyProperty.RegisterAttached(
            "EmptySelectionBoxTemplate", typeof (DataTemplate),
            typeof (ComboBoxBehavior),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ToggleButtonStyleProperty =
            DependencyProperty.RegisterAttached(
            "ToggleButtonStyle", typeof (Style), typeof (ComboBoxBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to a uniform zero thickness, so the popup border is invisible until a value is
        /// set. Thickness is a struct, so the getter never returns null.
        /// </summary>
        public static readonly DependencyProperty PopupBorderThicknessProperty =
            DependencyProperty.RegisterAttached(
            "PopupBorderThickness", typeof (Thickness), typeof (ComboBoxBehavior),
            new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty PopupBorderBrushProperty =
            DependencyProperty.RegisterAttached(
            "PopupBorderBrush", typeof (Brush), typeof (ComboBoxBehavior),
            new PropertyMetadata(null));

        public static Brush GetPopupBorderBrush(DependencyObject obj)
        {
            return (Brush) obj.GetValue(PopupBorderBrushProperty);
        }

        public static void SetPopupBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(PopupBorderBrushProperty, value);
        }


        public static Thickness GetPopupBorderThickness(DependencyObject obj)
        {
            return (Thickness) obj.GetValue(PopupBorderThicknessProperty);
        }

        public static void SetPopupBorderThickness(DependencyObject obj, Thickness value)
        {
            obj.SetValue(PopupBorderThicknessProperty, value);
        }


        public static Style GetToggleButtonStyle(DependencyObject obj)
        {
            return (Style) obj.GetValue(ToggleButtonStyleProperty);
        }

        public static void SetToggleButtonStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(ToggleButtonStyleProperty, value);
        }

        public static double GetDropDownWidth(DependencyObject obj)
        {
            return (double) obj.GetValue(DropDownWidthProperty);
        }

        public static void SetDropDownWidth(DependencyObject obj, double value)
        {
            obj.SetValue(DropDownWidthProperty, value);
        }

        public static DataTemplate GetEmptySelectionBoxTemplate(DependencyObject obj)
        {
            return (DataTemplate) obj.GetValue(EmptySelectionBoxTemplateProperty);
        }

        public static void SetEmptySelectionBoxTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(EmptySelectionBoxTemplateProperty, value);
        }
    }
}
