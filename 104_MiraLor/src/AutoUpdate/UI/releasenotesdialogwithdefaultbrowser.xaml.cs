/*
 * Code-behind for a TileWindow-based release-notes window whose constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace MiraLor.AutoUpdate.UI
{
    /// <summary>
    /// Interaction logic for ReleaseNotesDialogWithDefaultBrowser.xaml
    /// </summary>
    public partial class ReleaseNotesDialogWithDefaultBrowser : TileWindow
    {
        public ReleaseNotesDialogWithDefaultBrowser()
        {
            InitializeComponent();
        }
    }
}
