/*
 * Anything kept in a repository, identified by an unsigned 64-bit id.
 */
namespace OfficeSuite.Organizer.Data;

public interface IDataItem
{
	ulong Id { get; }
}
