using Telerik.Windows;
using Telerik.Windows.Controls;

namespace GalreRex.Mail.Wpf.Controls
{
    public class UnfocusedRadContextMenu : RadContextMenu
    {
        // Keep focus on main control (without the context menu). Needed for hotkeys on message list.
        protected override void OnOpened(RadRoutedEventArgs e)
        {
        }
    }
}
