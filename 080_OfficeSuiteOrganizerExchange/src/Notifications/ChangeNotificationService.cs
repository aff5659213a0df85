namespace OfficeSuite.Organizer.Exchange.Notifications;

/// <summary>
/// The change notifications of the Exchange account whose mail address is <see cref="Name"/>.
/// </summary>
internal class ChangeNotificationService : IChangeNotificationService
{
    public ChangeNotificationService(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
