/*
 * Code-behind for the countdown overlay window; its constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using MiraLor.Controls;

namespace MiraLor.Controls.Dialogs.Views
{
    /// <summary>
    /// Interaction logic for CountdownOverlayWindow.xaml
    /// </summary>
    public partial class CountdownOverlayWindow : OverlayWindow
    {
        public CountdownOverlayWindow()
        {
            InitializeComponent();
        }
    }
}
