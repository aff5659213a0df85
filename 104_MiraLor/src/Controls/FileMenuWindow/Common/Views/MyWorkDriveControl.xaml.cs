/*
 * Code-behind for a user control whose content is defined entirely in XAML; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Controls;

namespace MiraLor.Controls.FileMenuWindow.Common.Views
{
    /// <summary>
    /// Interaction logic for MyWorkDriveControl.xaml
    /// </summary>
    public partial class MyWorkDriveControl : UserControl
    {
        public MyWorkDriveControl()
        {
            InitializeComponent();
        }
    }
}
