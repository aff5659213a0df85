namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
    /// <summary>
    /// The sender whose push messages the client registers for.
    /// </summary>
    public interface ISenderId
    {
        string SenderId { get; }
    }
}
