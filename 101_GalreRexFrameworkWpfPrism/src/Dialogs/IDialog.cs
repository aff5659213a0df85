/*
 * Message box abstraction over this library's button, icon and result enums. Successive overloads
 * add the button and icon, then an owner window.
 */
using System.Windows;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface IDialog
    {
        MessageBoxResult Show(string text, string caption);

        MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image);

        MessageBoxResult Show(Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image);
    }
}
