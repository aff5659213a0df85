/*
 * Adds ISettingsRepository extension methods that load, store and watch the emoji settings group.
 * Each method passes the repository a factory for a private implementation class. That class maps
 * every property to a Key in the "IEmojiSettings" category and serves defaults from a static
 * table. Change notifications arrive as raw key names; they are filtered and turned into property
 * names before they reach the caller.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OfficeSuite.Organizer.Configuration
{
  public static class IEmojiSettingsExtensions
  {
    /// <summary>
    /// Every method here passes this one factory, so the repository can create the concrete
    /// settings object itself.
    /// </summary>
    private static ISettingsFactory<IEmojiSettings> settingsFactory = new IEmojiSettingsFactoryImpl();

    public static T Read<T>(this ISettingsRepository repository)
      where T: class, IEmojiSettings
    {
      // The as-cast gives null rather than throwing when the loaded object isn't of type T.
      return repository.Load(settingsFactory) as T;
    }

    public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
      where T: class, IEmojiSettings
    {
      return repository.Load(settingsFactory, dataLoadingMode) as T;
    }

    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
      where T: class, IEmojiSettings
    {
      // The subscription covers the whole category. The callback drops keys this group doesn't
      // declare and maps the rest to property names.
      return repository.SubscribeForValueChanges(IEmojiSettingsImpl.CategoryName, changedKeyNames => {
        var changedPropertyNames = changedKeyNames
          .Where(IEmojiSettingsImpl.DeclaresKey)
          .Select(IEmojiSettingsImpl.GetPropertyName)
          .ToList();

        // Batches with no declared key are dropped, so the caller's action never receives an empty
        // list.
        if(changedPropertyNames.Count > 0)
        {
          action(changedPropertyNames);
        }
      }, observeOnSynchronizationContext);
    }

    public static void Write(this ISettingsRepository repository, IEmojiSettings settings)
    {
      repository.Store(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<IEmojiSettings> action, DataLoadingMode dataLoadingMode)
    {
      repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<IEmojiSettings> action)
    {
      repository.LoadAndStore(action, settingsFactory);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IEmojiSettings> action)
    {
      // Unlike the Write overloads, this goes through LoadAndStoreAtomic.
      repository.LoadAndStoreAtomic(action, settingsFactory);
    }

    /// <summary>
    /// A new property needs an entry in keyNameToPropertyName and in propertyNameToKey, plus
    /// defaultValues if it has a default.
    /// </summary>
    private class IEmojiSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IEmojiSettings
    {
      public static string CategoryName = "IEmojiSettings";
      /// <summary>
      /// Values are boxed here and cast back to T in GetDefaultValue, so each entry must have the
      /// exact type its property reads.
      /// </summary>
      private static Dictionary<string, object> defaultValues =
        new Dictionary<string, object>() {
          { "RecentEmojis", "\U0001F600+\U0001F923+\U0001F642+\U0001F609+\U0001F970+\U0001F618+\U0001F60B+\U0001F610+\U0001F44B+\U0001F44D+\U0001F91D+\U0001F44F" }
        };

      /// <summary>
      /// Maps key name to property name. The two are identical here, and DeclaresKey and
      /// GetPropertyName use this table to translate notifications.
      /// </summary>
      private static Dictionary<string, string> keyNameToPropertyName =
        new Dictionary<string, string>() {
          { "RecentEmojis", "RecentEmojis" }
        };

      /// <summary>
      /// Static initializers run in textual order. CategoryName must stay above this table, or
      /// CreateNewKey would build keys with a null category.
      /// </summary>
      private static Dictionary<string, Key> propertyNameToKey =
        new Dictionary<string, Key>() {
          { "RecentEmojis", CreateNewKey("RecentEmojis") }
        };

      private static Key CreateNewKey(string name)
      {
        return new Key(name, CategoryName);
      }

      public string RecentEmojis
      {
        get => GetProperty<string>();
        set => SetProperty(value);
      }

      protected override T GetDefaultValue<T>(string propertyName)
      {
        // A property with no entry falls back to default(T): null for strings, zero or false for
        // value types.
        if(defaultValues.TryGetValue(propertyName, out var value))
        {
          return (T) value;
        }

        return default;
      }

      protected override IReadOnlyCollection<Key> GetKeys()
      {
        return propertyNameToKey.Values;
      }

      public static bool DeclaresKey(string keyName)
      {
        return keyNameToPropertyName.ContainsKey(keyName);
      }

      public static string GetPropertyName(string keyName)
      {
        // The indexer throws KeyNotFoundException for an undeclared name, so callers check
        // DeclaresKey first, as the subscription does.
        return keyNameToPropertyName[keyName];
      }

      protected override Key GetKey(string propertyName)
      {
        return propertyNameToKey[propertyName];
      }
    }

    /// <summary>
    /// Each call returns a new instance, so settings objects are never shared between loads.
    /// </summary>
    private class IEmojiSettingsFactoryImpl : ISettingsFactory<IEmojiSettings>
    {
      public IEmojiSettings CreateSettings()
      {
        return new IEmojiSettingsImpl();
      }
    }
  }
}
