/*
 * Window for the office suite tip of the day; it only loads its XAML on top of TileWindow.
 */
using MiraLor;

namespace PDFEditorApp.Dialogs.OfficeSuitePromo
{
    public partial class OfficeSuitePromoTipOfTheDayDialog : TileWindow
    {
        public OfficeSuitePromoTipOfTheDayDialog()
        {
            InitializeComponent();
        }
    }
}
