/*
 * WPF user control code-behind; construction only builds its XAML-declared content.
 */
using QuareFen.WebView;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for SharedWithMeBrowserUserControl.xaml
    /// </summary>
    public partial class SharedWithMeBrowserUserControl : UserControl
    {
        public SharedWithMeBrowserUserControl()
        {
            // Named XAML elements are null before this call.
            InitializeComponent();
        }

    }
}
