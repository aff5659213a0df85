/*
 * Attached property that makes pressing Enter in a TextBox push its Text binding to the source at
 * once, instead of waiting for the binding's own update trigger. Setting it true hooks KeyDown and
 * false unhooks it; elements other than TextBox are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class UpdateTextBindingOnEnterBehaviour
    {
        #region UpdateSourceOnEnter

        public static readonly DependencyProperty UpdateSourceOnEnterProperty =
            DependencyProperty.RegisterAttached(
                "UpdateSourceOnEnter",
                typeof(bool),
                typeof(UpdateTextBindingOnEnterBehaviour),
                new PropertyMetadata(false, OnUpdateSourceOnEnterChanged));

        public static bool GetUpdateSourceOnEnter(DependencyObject obj)
            => (bool)obj.GetValue(UpdateSourceOnEnterProperty);

        public static void SetUpdateSourceOnEnter(DependencyObject obj, bool value)
            => obj.SetValue(UpdateSourceOnEnterProperty, value);

        private static void OnUpdateSourceOnEnterChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox textBox)
            {
                if ((bool)e.NewValue)
                    textBox.KeyDown += Element_KeyDown;
                else
                    textBox.KeyDown -= Element_KeyDown;
            }
        }

        private static void Element_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (sender is TextBox textBox)
                {
                    // A TextBox with no binding on Text gives null here and the key is ignored;
                    // the event is not marked handled, so Enter still reaches other handlers.
                    textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                }
            }
        }

        #endregion UpdateSourceOnEnter
    }
}
