/*
 * A context menu whose opened hook has an empty body, so the base class's handling on open never
 * runs.
 */
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Controls
{
    public class UnfocusedRadContextMenu : RadContextMenu
    {
        protected override void OnOpened(RadRoutedEventArgs e)
        {
            // do not focus this menu
        }
    }
}
