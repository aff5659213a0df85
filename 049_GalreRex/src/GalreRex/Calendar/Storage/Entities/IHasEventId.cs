/*
 * Marks an entity that carries a settable unsigned identifier of its event.
 */
namespace OfficeSuite.Calendar.Storage.Entities;

public interface IHasEventId
{
    ulong EventId { get; set; }
}
