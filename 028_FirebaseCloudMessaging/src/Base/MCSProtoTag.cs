namespace Firebase.Cloud.Messaging.Base
{
    /// <summary>
    /// The kinds of message on the push-messaging connection.
    /// </summary>
    public enum MCSProtoTag
    {
        HeartbeatPingTag,
        HeartbeatAckTag,
        LoginRequestTag,
        LoginResponseTag,
        CloseTag,
        IqStanzaTag,
        DataMessageStanzaTag,
        StreamErrorStanzaTag,
    }
}
