/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.Views;


public partial class SaveAs : UserControl
{
    public SaveAs()
    {
        InitializeComponent();
    }
}
