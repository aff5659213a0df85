/*
 * Exposes an int Id, which AccountItem implements.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasId
    {
        int Id { get; }
    }
}
