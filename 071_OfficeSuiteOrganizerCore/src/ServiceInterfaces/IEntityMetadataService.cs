/*
 * Gets and sets typed metadata per entity id; each definition binds the entity type to the value
 * type T, so a definition fixes the type read or written.
 */
using OfficeSuite.Organizer.Core.Configuration;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IEntityMetadataService<TEntity> where TEntity : IEntityMetadata
    {
        T GetValue<T>(
            ulong entityId,
            DbEntityMetadataDefinition<TEntity, T> definition);

        void SetValue<T>(
            ulong entityId,
            DbEntityMetadataDefinition<TEntity, T> definition,
            T value);
    }
}
