namespace OfficeSuite.Organizer.Exchange.Notifications;

/// <summary>
/// The change notifications of one Exchange account, registered per account scope.
/// </summary>
internal interface IChangeNotificationService
{
}
