/*
 * Key-value definition tagged with an entity type; the name and encryption flag go straight to the
 * base.
 */
using OfficeSuite.Organizer.Common.Configuration;

namespace OfficeSuite.Organizer.Core.Configuration;

public class DbEntityMetadataDefinition<TEntity, T>(
    string name,
    bool isEncrypted = false)
    : KeyValueDefinition<T>(name, isEncrypted)
{
}
