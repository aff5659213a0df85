/*
 * Typed get and set contract for entity metadata, keyed by entity id and by a definition whose T
 * fixes the value type at compile time.
 */
using OfficeSuite.Organizer.Core.Configuration;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IDbEntityMetadataService<TEntity>
        where TEntity : DbEntityMetadata
    {
        T GetValue<T>(int entityId, DbEntityMetadataDefinition<TEntity, T> definition);

        void SetValue<T>(int entityId, DbEntityMetadataDefinition<TEntity, T> definition, T value);
    }
}
