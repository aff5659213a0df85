/*
 * Delays building the drop-down content of a Telerik RadDropDownButton or RadSplitButton until it
 * first opens. Assigning a DataTemplate through the attached property subscribes a DropDownOpening
 * handler; a null value subscribes nothing. On opening, the handler removes itself and loads the
 * template into DropDownContent, so the content is built once rather than on every opening.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class AttachDropDownContentOnOpeningBehavior
    {
        public static readonly DependencyProperty DataTemplateProperty =
            DependencyProperty.RegisterAttached("DataTemplate", typeof(DataTemplate), typeof(AttachDropDownContentOnOpeningBehavior),
            new PropertyMetadata(null, OnDataTemplateChanged));

        public static DataTemplate GetDataTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(DataTemplateProperty);
        }

        public static void SetDataTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DataTemplateProperty, value);
        }

        private static void OnDataTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as RadDropDownButton;

            if (button != null && e.NewValue is DataTemplate)
            {
                button.DropDownOpening += Button_DropDownOpening;
                // A RadDropDownButton has been hooked, so the split-button check is skipped.
                return;
            }

            var splitButton = d as RadSplitButton;

            if (splitButton != null && e.NewValue is DataTemplate)
            {
                splitButton.DropDownOpening += Button_DropDownOpening;
            }
        }

        private static void Button_DropDownOpening(object sender, RoutedEventArgs e)
        {
            var button = sender as RadDropDownButton;

            if (button != null)
            {
                // Unsubscribing first means later openings keep the content already built instead
                // of creating a new copy.
                button.DropDownOpening -= Button_DropDownOpening;
                // The template is read when the button opens, not when it is assigned, so the
                // value current at first opening is used; a null template leaves the content null.
                button.DropDownContent = GetDataTemplate(button)?.LoadContent();
                return;
            }

            var splitButton = sender as RadSplitButton;

            if (splitButton != null)
            {
                splitButton.DropDownOpening -= Button_DropDownOpening;
                splitButton.DropDownContent = GetDataTemplate(splitButton)?.LoadContent();
            }
        }
    }
}
