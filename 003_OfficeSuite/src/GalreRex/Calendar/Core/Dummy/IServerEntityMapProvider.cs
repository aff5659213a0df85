/*
 * Contract for naming the server properties tracked for an entity type and extracting an entity's
 * property name/value pairs.
 */
using OfficeSuite.Storage.Data;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Dummy
{
    public interface IServerEntityMapProvider
    {
        IEnumerable<string> GetServerPropertiesOfInterest(Type entityType);

        IDictionary<string, string> GetPropertyValuePairs<TEntity>(TEntity entity) where TEntity : BaseDbEntity;
    }
}
