/*
 * User control for recent folders, whose list box never keeps a selection.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.Views;


public partial class SaveInRecentFoldersUserControl : UserControl
{
    public SaveInRecentFoldersUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Resetting to -1 clears each pick at once, so clicking the same folder again still raises
    /// SelectionChanged.
    /// </summary>
    private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ((ListBox)sender).SelectedIndex = -1;
    }
}
