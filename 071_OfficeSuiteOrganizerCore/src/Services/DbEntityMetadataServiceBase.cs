/*
 * Base class for per-entity metadata values that layers null handling and string encryption over
 * storage supplied by subclasses. GetValue and SetValue wrap the abstract ReadValueFromStorage and
 * SaveValueToStorage. ReadValue is a helper that fetches the entity through a delegate and
 * converts its stored Value text to T.
 */
using System;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Core.Services
{
    public abstract class DbEntityMetadataServiceBase<TEntity> : KeyValueServiceBase
        where TEntity : DbEntityMetadata
    {
        public DbEntityMetadataServiceBase(ILogger logger) : base(logger)
        {
        }

        public T GetValue<T>(int entityId, DbEntityMetadataDefinition<TEntity, T> definition)
        {
            var value = ReadValueFromStorage(entityId, definition);

            // Decryption runs only when the definition is marked encrypted and T is string; values
            // of other types are returned as read. The cast through object is needed because T is
            // generic.
            if (definition.IsEncrypted && typeof(T) == typeof(string))
            {
                value = (T)(object)DecryptValue(value);
            }

            return value;
        }

        public void SetValue<T>(int entityId, DbEntityMetadataDefinition<TEntity, T> definition, T value)
        {
            // A null string is turned into an empty string, so encryption and storage receive
            // empty text instead of null.
            if (typeof(T) == typeof(string) && value == null)
            {
                value = (T)(object)string.Empty;
            }

            // This step follows the null substitution, so an empty string rather than null is what
            // gets encrypted.
            if (definition.IsEncrypted && typeof(T) == typeof(string))
            {
                value = (T)(object)EncryptValue(value);
            }

            SaveValueToStorage(entityId, definition, value);
        }

        protected abstract T ReadValueFromStorage<T>(int entityId, DbEntityMetadataDefinition<TEntity, T> definition);

        protected abstract void SaveValueToStorage<T>(int entityId, DbEntityMetadataDefinition<TEntity, T> definition, T value);

        protected T ReadValue<T>(DbEntityMetadataDefinition<TEntity, T> definition, Func<TEntity> settingProvider)
        {
            // default(T) comes back both when the provider yields null and when fetching or
            // conversion throws; the exception is logged and not rethrown, so callers see the same
            // default in either case.
            T setting = default(T);

            try
            {
                var dbEntity = settingProvider();

                if (dbEntity != null)
                {
                    setting = StringToValue<T>(dbEntity.Value);
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }

            return setting;
        }
    }
}
