using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.TipOfTheDay
{
    /// <summary>
    /// Window of the tip of the day (TipOfTheDayDialogViewModel).
    /// </summary>
    public partial class TipOfTheDayDialog : TileWindow, IDialogWindow
    {
        public TipOfTheDayDialog()
        {
            InitializeComponent();
        }
    }
}
