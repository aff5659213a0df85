/*
 * Builds a read-only mapping lookup: the caller's callback registers entity mappings into a fresh
 * collection, which is then turned into a provider.
 */
using System;
using OfficeSuite.Storage.Interfaces;
                    
namespace OfficeSuite.Storage
{
    public static class EntityMapBuilder
    {
        public static IEntityMapProvider BuildMappingProvider(Action<IEntityMapCollection> addMappings)
        {
            EntityMapCollection entityMapCollection = new EntityMapCollection();
            addMappings(entityMapCollection);
            return entityMapCollection.BuildProvider();
        }
    }
}
