/*
 * Bundles the unique-id provider, the source data context and the attached schema name behind
 * IAttachedDbContext; each is fixed at construction.
 */
namespace OfficeSuite.Organizer.Data;

internal class AttachDbContext : IAttachedDbContext
{
    public AttachDbContext(INextUniqueIdProvider nextIdProvider, DataContext dataContext, string attachedSchemaName)
    {
        NextIdProvider = nextIdProvider;
        SourceDataContext = dataContext;
        AttachedSchemaName = attachedSchemaName;
    }

    public INextUniqueIdProvider NextIdProvider { get; }

    public DataContext SourceDataContext { get; }

    public string AttachedSchemaName { get; }
}
