/*
 * A TileWindow subclass that adds a Buttons dependency property, which holds one framework element
 * for the dialog's button area.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using QuareFen;
using System.Windows.Media.Animation;

namespace MiraLor.Controls.Dialogs
{
    public class PreviewContentDialog : TileWindow
    {
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons", typeof(FrameworkElement), typeof(TileWindow), new PropertyMetadata());

        /// <summary>
        /// Plain CLR wrapper over the dependency property, so styles and bindings reach the stored
        /// value.
        /// </summary>
        public FrameworkElement Buttons
        {
            get { return (FrameworkElement)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }
    }
}
