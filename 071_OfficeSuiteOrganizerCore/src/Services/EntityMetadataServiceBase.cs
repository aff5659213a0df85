/*
 * Base for services that store typed metadata per entity id. Derived classes supply the raw read
 * and save for one entity type, and GetValue and SetValue add the encryption step around them
 * using helpers inherited from KeyValueServiceBase. ReadValue is a helper for implementing the
 * read, turning a stored string into T.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Configuration;
using OfficeSuite.Organizer.Storage.Interfaces;
using System;

namespace OfficeSuite.Organizer.Core.Services
{
    public abstract class EntityMetadataServiceBase<TEntity> : KeyValueServiceBase where TEntity : IEntityMetadata
    {
        public EntityMetadataServiceBase(ILogger logger) : base(logger)
        {
        }

        protected abstract T ReadValueFromStorage<T>(ulong entityId, DbEntityMetadataDefinition<TEntity, T> definition);

        protected abstract void SaveValueToStorage<T>(ulong entityId, DbEntityMetadataDefinition<TEntity, T> definition, T value);

        public T GetValue<T>(ulong entityId, DbEntityMetadataDefinition<TEntity, T> definition)
        {
            var value = ReadValueFromStorage(entityId, definition);

            // Decryption applies only when T is string; for other types IsEncrypted has no effect
            // here, matching SetValue.
            if (definition.IsEncrypted && typeof(T) == typeof(string))
            {
                value = (T)(object)DecryptValue(value);
            }

            return value;
        }

        public void SetValue<T>(ulong entityId, DbEntityMetadataDefinition<TEntity, T> definition, T value)
        {
            // A null string becomes empty before encryption and saving, so SetValue never passes
            // null for string definitions.
            if (typeof(T) == typeof(string) && value == null)
            {
                value = (T)(object)string.Empty;
            }

            if (definition.IsEncrypted && typeof(T) == typeof(string))
            {
                value = (T)(object)EncryptValue(value);
            }

            SaveValueToStorage(entityId, definition, value);
        }

        /// <summary>
        /// Returns default(T) both when the provider yields null and when the provider or the
        /// conversion throws. The exception is logged, not rethrown, so callers cannot tell a
        /// missing value from a failed one.
        /// </summary>
        protected T ReadValue<T>(DbEntityMetadataDefinition<TEntity, T> definition, Func<TEntity> settingProvider)
        {
            var value = default(T);
            try
            {
                var setting = settingProvider();
                if (setting != null)
                {
                    value = StringToValue<T>(setting.Value);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }
            
            return value;
        }
    }
}
