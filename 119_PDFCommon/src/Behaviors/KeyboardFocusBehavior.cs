/*
 * Moves keyboard focus to a target element when the element that carries the attached On property
 * finishes loading.
 */
using System.Windows;
using System.Windows.Input;

namespace PDFCommon.Behaviors
{
    public static class KeyboardFocusBehavior
    {
        public static readonly DependencyProperty OnProperty = DependencyProperty.RegisterAttached("On",
            typeof(FrameworkElement),
            typeof(KeyboardFocusBehavior),
            new PropertyMetadata(OnSetCallback)
        );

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
            // The element that carries the property has to be a FrameworkElement, or this cast
            // throws.
            var view = (FrameworkElement)dependencyObject;
            var target = GetOn(view);

            // A null target adds no handler; any handler added earlier stays in place.
            if (target == null)
            {
                return;
            }

            // Every change to a non-null target adds another Loaded handler, and each of those
            // handlers runs on every Loaded event.
            view.Loaded += delegate { Keyboard.Focus(target); };
        }
    }
}
