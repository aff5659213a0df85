/*
 * Code-behind for the tip-of-the-day window; the constructor only loads its layout.
 */
using MiraLor;

namespace PDFEditorApp.WindowsStore.TipOfTheDay
{
    public partial class UwpPdfExtraTipOfTheDayDialog : TileWindow
    {
        public UwpPdfExtraTipOfTheDayDialog()
        {
            InitializeComponent();
        }
    }
}
