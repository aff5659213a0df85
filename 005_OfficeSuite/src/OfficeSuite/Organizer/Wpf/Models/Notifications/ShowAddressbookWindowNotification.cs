/*
 * Notification subtype with no members of its own; only its type sets it apart.
 */
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.Wpf.Models.Notifications
{
    public class ShowAddressbookWindowNotification : Notification
    {
    }
}
