/*
 * Plain pair of an entity id and optional text content, without change tracking.
 */
namespace OfficeSuite.Organizer.Storage.Entities
{
    public class IndexEntity
    {
        public ulong EntityId { get; set; }
        public string? Content { get; set; }
    }
}
