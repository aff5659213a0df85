/*
 * Copies the columns of a data record into Account, ApplicationSetting and AccountSetting
 * entities, then marks each filled entity as loaded rather than new and clears its
 * changed-property tracking.
 */
using System.Data;

using GalreRex.Organizer.Common;
using GalreRex.Organizer.Storage.Entities;
using GalreRex.Storage.Data;

namespace GalreRex.Organizer.Storage
{
    internal static class EntityMappingsHelper
    {
        internal static void MapAccount(IDataRecord record, Account entity)
        {
            // The column comes back as a boxed long, so it must be unboxed as long before
            // narrowing; a direct int cast would throw InvalidCastException.
            entity.Id = (int)(long)record["Id"];
            entity.Guid = (string)record["Guid"];

            ResetNewAndDirtyProperties(entity);
        }

        private static SingleColumnIntCollection MapMessageIds(object messageIdsColumnValue)
        {
            var collection = new SingleColumnIntCollection();
            collection.SerializedValue = messageIdsColumnValue.ToString();

            return collection;
        }

        internal static void MapApplicationSetting(IDataRecord record, ApplicationSetting entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.Key = (string)record["Key"];
            // A NULL Value column becomes null, while a NULL Key would fail its string cast.
            entity.Value = record["Value"] != System.DBNull.Value ? (string)record["Value"] : null;

            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapAccountSetting(IDataRecord record, AccountSetting entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.Key = (string)record["Key"];
            entity.Value = record["Value"] != System.DBNull.Value ? (string)record["Value"] : null;

            ResetNewAndDirtyProperties(entity);
        }

        /// <summary>
        /// Runs after the assignments, so any dirty marks their setters raise are cleared as well.
        /// </summary>
        private static void ResetNewAndDirtyProperties(BaseDbEntity entity)
        {
            entity.IsNew = false;
            entity.ResetDirtyProperties();
        }
    }
}
