/*
 * Decides whether an entity has pending local changes the server cares about, by intersecting the
 * entity's dirty property names with the synchronizable property names registered for its type.
 */
using OfficeSuite.Calendar.Storage.Data;

using OfficeSuite.Storage.Data;
using System;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Helpers
{
    internal class CalDavServerSynchronizationEntityMapProvider : IServerSynchronizationEntityMapProvider
    {
        public bool ContainsUpdatableProperties<TEntity>(TEntity entity) where TEntity : BaseDbEntity
        {
            // The lookup uses the generic argument, not the runtime type, so a call made with
            // TEntity as BaseDbEntity finds no registered properties and returns false.
            var serverPropertiesOfInterest = SynchronizableEntityPropertiesMapping.GetSynchronizableProperties(typeof(TEntity));

            return entity.DirtyProperties.Where(dp => serverPropertiesOfInterest.Contains(dp)).Any();
        }
    }
}
