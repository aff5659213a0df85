/*
 * Exposes, for an attached database, its source data context, its attached schema name and its id
 * provider.
 */
namespace OfficeSuite.Organizer.Data;

public interface IAttachedDbContext
{
	INextUniqueIdProvider NextIdProvider { get; }

	DataContext SourceDataContext { get; }

	string AttachedSchemaName { get; }
}
