/*
 * Collects entity mappings keyed by their entity type and hands them over as a provider. Each type
 * can be registered only once, because Dictionary.Add throws on a repeated key.
 */
using System;
using OfficeSuite.Storage.Data;
using System.Collections.Generic;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage
{
    internal sealed class EntityMapCollection : IEntityMapCollection
    {
        private Dictionary<Type, EntityMapping> mappings = new Dictionary<Type, EntityMapping>();

        public void Add(EntityMapping mapping)
        {
            mappings.Add(mapping.EntityType, mapping);
        }

        public void AddRange(IEnumerable<EntityMapping> mappings)
        {
            foreach (var mapping in mappings)
            {
                this.Add(mapping);
            }
        }

        public IEntityMapProvider BuildProvider()
        {
            // The provider receives this same dictionary instance, so mappings added after this
            // call are visible to it too.
            return new EntityMapProvider(mappings);
        }
    }
}
