/*
 * Parameterless message type with no data; only its type identifies the request.
 */
namespace OfficeSuite.Organizer.Wpf.Messages
{
    public class SyncAllAccountsRequest
    {
        public SyncAllAccountsRequest() { }
    }
}
