namespace MiraLor.BrivoVia
{
    /// <summary>
    /// The push-messaging channel that a program listens on for the account service's file notices. The service
    /// tells the programs apart by their app id (the "app" header of every request), so each app id has its own
    /// channel: the id itself.
    /// </summary>
    public static class PushChannel
    {
        public static string GetPushChannelForAppId(string appId) => appId;
    }
}
