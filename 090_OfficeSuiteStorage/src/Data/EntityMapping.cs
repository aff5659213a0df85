/*
 * Describes how an entity type maps to a table. The non-generic base holds the entity type, table
 * name and property descriptors. The generic subclass filters those descriptors into identity,
 * required, non-identity required and optional sets and caches each list the first time it is
 * read. Map fills an existing entity from a data record by running each descriptor's setter,
 * required ones first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Storage.Mappings;

namespace OfficeSuite.Storage.Data
{
    public abstract class EntityMapping
    {
        public Type EntityType { get; set; }

        public string Table { get; set; }

        public IEnumerable<IPropertyDescriptor> PropertyMappings { get; set; }
    }

    /// <summary>
    /// Maps a EntityMapping object to a database table
    /// </summary>
    public class EntityMapping<T> : EntityMapping
    {
        /// <summary>
        /// Cached on first access; replacing PropertyMappings afterwards does not refresh these
        /// lists.
        /// </summary>
        private IPropertyDescriptor<T> idProperty;
        private IEnumerable<IPropertyDescriptor<T>> nonIdProperties;
        private IEnumerable<IPropertyDescriptor<T>> requiredProperties;
        private IEnumerable<IPropertyDescriptor<T>> optionalProperties;

        public IPropertyDescriptor<T> IdProperty
        {
            get
            {
                // The first descriptor marked IsIdentity. The result is null when there is none or
                // when it is not an IPropertyDescriptor<T>, and a null result is looked up again
                // on each read.
                return idProperty ??= PropertyMappings
                    .Where(p => p.IsIdentity)
                    .Select(pd => pd as IPropertyDescriptor<T>)
                    .FirstOrDefault();
            }
        }

        public IEnumerable<IPropertyDescriptor<T>> NonIdProperties
        {
            get
            {
                // Holds only required descriptors that are not the identity, so optional
                // properties are never included here.
                return nonIdProperties ??= (from p in PropertyMappings where p.IsRequired && !p.IsIdentity select p as IPropertyDescriptor<T>).ToList();
            }
        }

        public IEnumerable<IPropertyDescriptor<T>> RequiredProperties
        {
            get
            {
                return requiredProperties ??= (from p in PropertyMappings where p.IsRequired select p as IPropertyDescriptor<T>).ToList();
            }
        }

        private IEnumerable<IPropertyDescriptor<T>> OptionalProperties
        {
            get
            {
                return optionalProperties ??= (from p in PropertyMappings where !p.IsRequired select p as IPropertyDescriptor<T>).ToList();
            }
        }

        /// <summary>
        /// Built anew on every read: one escaped parameter name per required property, in the order
        /// of PropertyMappings.
        /// </summary>
        public IEnumerable<string> Columns
        {
            get
            {
                return RequiredProperties.Select(pd => pd.Name.AsEscapedSQLParameterName()).ToList();
            }
        }


        /// <summary>
        /// Sets values on the given instance and returns that same instance. Descriptors whose
        /// SetValue is null are skipped.
        /// </summary>
        public T Map(IDataRecord dataRecord, T entity)
        {
            foreach (var property in RequiredProperties)
            {
                property.SetValue?.Invoke(entity, dataRecord);
            }

            foreach (var property in OptionalProperties)
            {
                property.SetValue?.Invoke(entity, dataRecord);
            }

            return entity;
        }
    }
}
