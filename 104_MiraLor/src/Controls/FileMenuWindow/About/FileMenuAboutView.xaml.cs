/*
 * Code-behind for the file menu's About view that only loads its markup.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.About;

public partial class FileMenuAboutView : UserControl
{
    public FileMenuAboutView()
    {
        InitializeComponent();
    }
}
