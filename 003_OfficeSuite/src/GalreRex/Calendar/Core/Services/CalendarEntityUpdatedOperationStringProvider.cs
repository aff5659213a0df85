/*
 * Turns an entity's changed, synchronizable properties into one string for an update operation.
 * Dirty property names are filtered by the entity type's synchronizable list, each value is read
 * through the mapping descriptor, name and value are escaped, joined with '*', and pairs are
 * joined with '|'. Parsing the string back is left to derived classes.
 */
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.Core.Helpers;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Services
{
    public abstract class CalendarEntityUpdatedOperationStringProvider : ServiceInterfaces.ICalendarEntityUpdatedOperationStringProvider
    {
        protected const char propertyValueDelimiter = '*';
        protected const char propertyValuePairDelimiter = '|';
        protected const char escapeSymbol = '\\';

        /// <summary>
        /// Both delimiters are passed to Escape so names or values containing them cannot be
        /// mistaken for boundaries.
        /// </summary>
        protected readonly char[] allSeparators = new[] { propertyValueDelimiter, propertyValuePairDelimiter };

        protected readonly IEntityMapProvider mapProvider;

        public CalendarEntityUpdatedOperationStringProvider(IEntityMapProvider mapProvider)
        {
            this.mapProvider = mapProvider;
        }

        public virtual string GetEscapedPropertiesString<TEntity>(TEntity entity) where TEntity : BaseDbEntity
        {
            var mappingDescriptor = mapProvider.GetMapping<TEntity>();

            var serverPropertiesOfInterest = SynchronizableEntityPropertiesMapping.GetSynchronizableProperties(typeof(TEntity));

            if (mappingDescriptor != null)
            {
                // Keeps the order of DirtyProperties, so pairs appear in the order the changes
                // were recorded.
                var propertiesForUpdate = entity.DirtyProperties.Where(dp => serverPropertiesOfInterest.Contains(dp));

                var escapedPropertiesList = new List<string>();
                foreach(var propertyForUpdate in propertiesForUpdate)
                {
                    var propertyDescriptor = mappingDescriptor.RequiredProperties.SingleOrDefault(pd => pd.Name == propertyForUpdate);
                    var propertyValue = propertyDescriptor.Get(entity);
                    // Null values produce no pair at all, so they cannot be told apart from
                    // unchanged properties.
                    if(propertyValue != null)
                    {
                        var escapedPropertyName = propertyDescriptor.Name.Escape(escapeSymbol, allSeparators);
                        var escapedPropertyValue = propertyValue.ToString().Escape(escapeSymbol, allSeparators);
                        escapedPropertiesList.Add($"{escapedPropertyName}{propertyValueDelimiter}{escapedPropertyValue}");
                    }
                }

                if (escapedPropertiesList.Any())
                {
                    // For example, the pairs Title*Meet and Status*2 join as Title*Meet|Status*2.
                    return escapedPropertiesList.Aggregate((a, b) => $"{a}{propertyValuePairDelimiter}{b}");
                }
            }

            // Null is returned when there is no mapping, no dirty synchronizable property, or
            // every value is null.
            return null;
        }

        /// <summary>
        /// Derived classes must split on unescaped delimiters only, mirroring the escaping above.
        /// </summary>
        public abstract Dictionary<string, string> GetPropertiesForUpdate(Type entityType, string escapedPropertiesString);
    }
}
