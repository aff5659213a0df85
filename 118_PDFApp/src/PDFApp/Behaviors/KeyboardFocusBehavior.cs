/*
 * Defines an attached property "On" that names another element to receive keyboard focus. When the
 * property is set on an element, a Loaded handler is added to that element. Each time the element
 * loads, keyboard focus moves to the named target.
 */
using System.Windows;
using System.Windows.Input;

namespace PDFApp.Behaviors
{
    public static class KeyboardFocusBehavior 
    {
        public static readonly DependencyProperty OnProperty = DependencyProperty.RegisterAttached("On",
            typeof(FrameworkElement), typeof(KeyboardFocusBehavior), new PropertyMetadata(OnSetCallback));

        public static void SetOn(UIElement element, FrameworkElement value)
        {
            element.SetValue(OnProperty, value);
        }

        public static FrameworkElement GetOn(UIElement element)
        {
            return (FrameworkElement)element.GetValue(OnProperty);
        }

        private static void OnSetCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The callback casts its owner to FrameworkElement, so the property can only be set on
            // FrameworkElements.
            FrameworkElement element = (FrameworkElement) dependencyObject;
            FrameworkElement target = GetOn(element);

            // Setting the property to null adds no handler.
            if (target == null) return;

            element.Loaded += (s, e) => Keyboard.Focus(target);
        }
    }
}
