/*
 * Notification type holding no data; only its type carries meaning.
 */
namespace OfficeSuite.Organizer.App.Models.Notifications;

public class AddAccountNotification
{
    public AddAccountNotification()
    {
    }
}
