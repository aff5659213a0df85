/*
 * Code-behind for an extended drop-down button that only loads its XAML layout.
 */
using OfficeSuite.Controls.Wpf.DropDownButton;

namespace OfficeSuite.Organizer.Wpf.Controls.Invitations
{
    public partial class InvitationDropDownButton : DropDownButtonExtended
    {
        public InvitationDropDownButton()
        {
            InitializeComponent();
        }
    }
}
