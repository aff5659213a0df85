using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// The rate-us prompt: a positive answer leads to the rating page, a negative one to the
    /// feedback page (what each opens is the view model's).
    /// </summary>
    public partial class RateUsDialog : TileWindow, IDialogWindow
    {
        public RateUsDialog()
        {
            InitializeComponent();
        }
    }
}
