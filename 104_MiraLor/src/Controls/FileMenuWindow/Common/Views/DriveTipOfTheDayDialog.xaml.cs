/*
 * Code-behind for the drive tip dialog window; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Common.Views
{
    /// <summary>
    /// Interaction logic for DriveTipOfTheDayDialog.xaml
    /// </summary>
    public partial class DriveTipOfTheDayDialog : TileWindow
    {
        public DriveTipOfTheDayDialog()
        {
            InitializeComponent();
        }
    }
}
