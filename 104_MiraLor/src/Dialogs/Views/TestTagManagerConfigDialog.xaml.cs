using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Dialogs.Views
{
    /// <summary>
    /// Developer dialog of the tag manager's configurations: pick one, set its variables, evaluate
    /// it and read its output.
    /// </summary>
    public partial class TestTagManagerConfigDialog : TileWindow, IDialogWindow
    {
        public TestTagManagerConfigDialog()
        {
            InitializeComponent();
        }
    }
}
