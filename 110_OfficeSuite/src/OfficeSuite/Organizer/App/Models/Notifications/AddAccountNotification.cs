/*
 * Declares a class with no members, so an instance carries no data beyond its type.
 */
namespace OfficeSuite.Organizer.App.Models.Notifications
{
    public class AddAccountNotification
    {
    }
}
