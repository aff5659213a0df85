/*
 * Code-behind for the shortcuts settings window, whose constructor only loads the content defined
 * in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalreRex.Mail.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for ShortcutsSettingsWindow.xaml
    /// </summary>
    public partial class ShortcutsSettingsWindow
    {
        public ShortcutsSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
