/*
 * Holds one piece of indexed text content keyed by a calendar event id.
 */
namespace OfficeSuite.Calendar.Storage.Persistance
{
    public class IndexEntity
    {
        public int EventId { get; set; }

        public string? Content { get; set; }
    }
}
