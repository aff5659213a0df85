/*
 * Code-behind for the ribbon bar view; its constructor only loads the XAML-defined layout.
 */
using MiraLor.Controls.Ribbon;

namespace OfficeSuite.Organizer.App.Views.Ribbon
{
    public partial class RibbonBarView : OfficeRadRibbonView
    {
        public RibbonBarView()
        {
            InitializeComponent();
        }
    }
}
