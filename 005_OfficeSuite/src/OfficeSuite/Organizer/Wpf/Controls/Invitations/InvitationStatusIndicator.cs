/*
 * Defines a lookless control whose whole appearance comes from a theme style keyed to its own
 * type. The static constructor registers that style key.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Wpf.Controls.Invitations
{
    public class InvitationStatusIndicator : Control
    {
        static InvitationStatusIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InvitationStatusIndicator),
                new FrameworkPropertyMetadata(typeof(InvitationStatusIndicator)));
        }
    }
}
