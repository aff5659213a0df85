/*
 * WPF user control code-behind whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for DriveCardUserControl.xaml
    /// </summary>
    public partial class SetupDriveUserControl : UserControl
    {
        public SetupDriveUserControl()
        {
            // Builds the XAML-declared elements; without this call the control renders empty.
            InitializeComponent();
        }
    }
}
