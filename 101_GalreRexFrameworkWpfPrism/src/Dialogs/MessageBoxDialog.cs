/*
 * Default IDialog over the WPF MessageBox. Here the signature types are this library's enums, so
 * each call casts to and from the System.Windows enums by number. Shared members, such as button
 * OK = 0 or result Yes = 6, line up on both sides.
 */
using System.Windows;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    internal class MessageBoxDialog : IDialog
    {
        public MessageBoxResult Show(string text, string caption)
        {
            return (MessageBoxResult)MessageBox.Show(text, caption);
        }

        public MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return (MessageBoxResult)MessageBox.Show(text, caption, (System.Windows.MessageBoxButton)button, (System.Windows.MessageBoxImage)image);
        }

        public MessageBoxResult Show(Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return (MessageBoxResult)MessageBox.Show(parent, text, caption, (System.Windows.MessageBoxButton)button, (System.Windows.MessageBoxImage)image);
        }
    }
}
