/*
 * Resolves the registered mapping for an entity type. Value types and string get no mapping and
 * yield null, while any other type that was never registered raises an exception.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage
{
    internal class EntityMapProvider : IEntityMapProvider
    {
        private Dictionary<Type, EntityMapping> mappings = new Dictionary<Type, EntityMapping>();
  
        public EntityMapProvider(Dictionary<Type, EntityMapping> mappings)
        {
            // Replaces the field's initial empty dictionary with the collection's own dictionary.
            this.mappings = mappings;
        }

        public EntityMapping<T> GetMapping<T>()
        {
            // A null result for value types or string passes through the cast as null. A
            // registered mapping that is not an EntityMapping<T> makes the cast throw
            // InvalidCastException.
            return (EntityMapping<T>)GetMapping(typeof(T));
        }

        public EntityMapping GetMapping(Type type)
        {
            if (type.IsValueType || type == typeof(string))
            {
                return null;
            }

            if (mappings.ContainsKey(type))
            {
                return mappings[type];
            }
            else
            {
                throw new Exception($"Could not find mapping for type '{type.FullName}'.");
            }
        }
    }
}
