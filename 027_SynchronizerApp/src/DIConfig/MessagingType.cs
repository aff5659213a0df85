/*
 * Options for which push messaging service is used: PubNub, Firebase, or both.
 */
namespace SynchronizerApp.DIConfig
{
    public enum MessagingType
    {
        PubNub,
        Firebase,
        Both,
    }
}
