/*
 * Reads and writes typed account settings, keeping session-flagged ones in the session store
 * through the base class and the rest in the account database. String settings flagged as
 * encrypted are encrypted before being stored and decrypted after being read.
 */
using GalreRex.Framework;
using GalreRex.Organizer.Configuration;
using GalreRex.Organizer.Core.Interfaces;
using GalreRex.Organizer.Core.ServiceInterfaces;
using GalreRex.Organizer.Core.Services;
using GalreRex.Organizer.Storage.Data;
using GalreRex.Storage.Interfaces;

namespace GalreRex.Mail.Core.Services
{
  public class AccountSettingsService : SettingsServiceBase, IAccountSettingsService
  {
    private readonly IDbContextFactory<AccountDbContext> storageFactory;

    public AccountSettingsService(
      ILogger logger, 
      IDbContextFactory<AccountDbContext> storageFactory,
      ISessionStorageRepository sessionStorageRepository) :
      base(logger, sessionStorageRepository)
    {
      this.storageFactory = storageFactory;
    }

    public T GetValue<T>(SettingDefinition<T> key)
    {
      T result;

      if (key.IsSession)
      {
        result = this.ReadSessionValue(key);
      }
      else
      {
        using (var storageContext = this.storageFactory.Create())
        {
          result = this.ReadValue(key, (settingKey) => storageContext.AccountSettings.GetByKey(key.Name));
        }
      }

      // Decryption runs after either branch because SetValue encrypts before choosing between the
      // session store and the database.
      if (key.IsEncrypted && typeof(T) == typeof(string))
      {
        result = (T)(object)this.DecryptValue(result);
      }

      return result;
    }

    public void SetValue<T>(SettingDefinition<T> key, T value)
    {
      // A null string becomes empty so that encryption and storage never receive null; the cast
      // through object is needed because T is generic.
      if (typeof(T) == typeof(string) && value == null)
      {
        value = (T)(object) string.Empty;
      }

      if (key.IsEncrypted && typeof(T) == typeof(string))
      {
        value = (T)(object)this.EncryptValue(value);
      }

      if (key.IsSession)
      {
        // Session values are stored already encrypted and never reach the database.
        this.AddSessionValue(key, value);
        return;
      };

      using (var storageContext = this.storageFactory.Create())
      {
        // Stored as text under key.Name, inserting a new row or updating the existing one.
        storageContext.AccountSettings.InsertOrUpdate(key.Name, this.ValueToString(value));       
      }          
    }
  }
}
