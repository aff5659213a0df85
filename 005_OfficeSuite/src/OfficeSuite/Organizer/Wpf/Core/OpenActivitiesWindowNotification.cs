/*
 * Subclass of Notification that adds no members, so only its type tells it apart.
 */
namespace OfficeSuite.Organizer.Wpf.Core
{
    using QuareFen.Wpf.InteractionRequest;

    public class OpenActivitiesWindowNotification : Notification
    {
        public OpenActivitiesWindowNotification() : base()
        {

        }
    }
}
