/*
 * Contract pairing serialization of an entity's changed properties into one escaped string with
 * parsing that string back into a name/value dictionary.
 */
using OfficeSuite.Storage.Data;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    public interface ICalendarEntityUpdatedOperationStringProvider
    {
        string GetEscapedPropertiesString<TEntity>(TEntity entity) where TEntity : BaseDbEntity;

        Dictionary<string, string> GetPropertiesForUpdate(Type entityType, string escapedPropertiesString);
    }
}
