/*
 * Exposes Id as a ulong, unlike IHasId, whose Id is an int.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasUid
    {
        ulong Id { get; }
    }
}
