/*
 * Pairs a local numeric id with a server-side string id, and record equality compares both values.
 */
namespace OfficeSuite.Organizer.Common.Data
{
    public record RemoteItemIdMap(ulong Id, string RemoteId);
}
