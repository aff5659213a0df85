/*
 * WPF user control code-behind that only loads its XAML markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for SharedWithMeUserControl.xaml
    /// </summary>
    public partial class SharedWithMeUserControl : UserControl
    {
        public SharedWithMeUserControl()
        {
            // Builds the XAML-defined element tree.
            InitializeComponent();
        }
    }
}
