namespace OfficeSuite.Organizer.Graph.Notifications.Firebase;

/// <summary>
/// The Firebase web app's settings that the Graph change notifications reach this device through
/// (GraphFirebaseConfig copies them from 104's AppConfiguration).
/// </summary>
public interface IGraphFirebaseConfig
{
    string ApiKey { get; }
    string AppId { get; }
    string ProjectId { get; }
    string SenderId { get; }
}

/// <summary>
/// The relay's endpoints and this device's identity (GraphRelayApiConfig builds them from the
/// account service's address and the device id).
/// </summary>
public interface IGraphRelayApiConfig
{
    string ChangeNotificationsUrl { get; }
    string LifecycleNotificationsUrl { get; }
    string SubscriptionsUrl { get; }
    string DevicesUrl { get; }
    string DeviceId { get; }
    string AppIdentifier { get; }
    string ClientVersion { get; }
}
