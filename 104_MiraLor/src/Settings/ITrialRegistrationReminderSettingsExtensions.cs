/*
 * Gives ITrialRegistrationReminderSettings a storage-backed implementation and a set of repository
 * extension methods to read, write and watch it. One shared factory creates the private
 * implementation. That implementation maps its one property, ReminderData, to a Key in the
 * ITrialRegistrationReminderSettings category and reads and writes it through the base Settings
 * class. The Read, Write and ReadWriteAtomic helpers all hand that factory to the repository.
 * SubscribeForNotifications subscribes under the same category name and turns changed key names
 * back into property names.
 */
#nullable enable
using QuareFen.Configuration.Core.Box;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings
{
	internal static class ITrialRegistrationReminderSettingsExtensions
	{
		/// <summary>
		/// One factory instance is shared by every extension call, and it is the only place where
		/// ITrialRegistrationReminderSettingsImpl instances are created.
		/// </summary>
		private static ISettingsFactory<ITrialRegistrationReminderSettings> settingsFactory = new ITrialRegistrationReminderSettingsFactoryImpl();
		private class ITrialRegistrationReminderSettingsFactoryImpl : ISettingsFactory<ITrialRegistrationReminderSettings>
		{
			public ITrialRegistrationReminderSettings CreateSettings()
			{
				return new ITrialRegistrationReminderSettingsImpl();
			}
		}
		private class ITrialRegistrationReminderSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ISettings, ITrialRegistrationReminderSettings
		{
			public static string CategoryName;
			private static Dictionary<string, object> defaultValues;
			private static Dictionary<string, Key> propertyNameToKey;
			private static Dictionary<string, string> keyNameToPropertyName;
			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}
			/// <summary>
			/// The static constructor fills the lookup tables before any instance or static member
			/// is used, so GetKey, GetKeys and GetPropertyName never see empty maps. CreateNewKey
			/// reads CategoryName, so CategoryName must be assigned before propertyNameToKey is
			/// built.
			/// </summary>
			static ITrialRegistrationReminderSettingsImpl()
			{
				CategoryName = "ITrialRegistrationReminderSettings";
				defaultValues = new Dictionary<string, object>();
				keyNameToPropertyName = new Dictionary<string, string>();
				keyNameToPropertyName = new Dictionary<string, string>
				{
					{
						"ReminderData",
						"ReminderData"
					}
				};
				propertyNameToKey = new Dictionary<string, Key>
				{
					{
						"ReminderData",
						CreateNewKey("ReminderData")
					}
				};
			}
			public string ReminderData
			{
				get
				{
					return GetProperty<string>("ReminderData");
				}
				set
				{
					SetProperty(value, "ReminderData");
				}
			}
			/// <summary>
			/// defaultValues is never filled, so every lookup misses and returns default(T), for
			/// example null for the string ReminderData.
			/// </summary>
			protected override T GetDefaultValue<T>(string propertyName)
			{
				if (defaultValues.TryGetValue(propertyName, out object value))
				{
					return (T)value;
				}
				return default(T);
			}
			protected override IReadOnlyCollection<Key> GetKeys()
			{
				return propertyNameToKey.Values;
			}
			/// <summary>
			/// The dictionary indexer throws KeyNotFoundException for any key name other than
			/// ReminderData.
			/// </summary>
			public static string GetPropertyName(string keyName)
			{
				return keyNameToPropertyName[keyName];
			}
			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}
		/// <summary>
		/// The as cast returns null instead of throwing when the loaded object is not a T.
		/// </summary>
		public static T? Read<T>(this ISettingsRepository repository) where T : class, ITrialRegistrationReminderSettings
		{
			return repository.Load(settingsFactory) as T;
		}
		public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, ITrialRegistrationReminderSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}
		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext? observeOnSynchronizationContext = null) where T : class, ITrialRegistrationReminderSettings
		{
			// Select is lazy, so each key name is mapped to its property name only when action
			// enumerates the sequence. An unknown key name throws at that point, inside the
			// callback.
			return repository.SubscribeForValueChanges(ITrialRegistrationReminderSettingsImpl.CategoryName, delegate(IEnumerable<string> changedKeyNames)
			{
				action(changedKeyNames.Select((string keyName) => ITrialRegistrationReminderSettingsImpl.GetPropertyName(keyName)));
			}, observeOnSynchronizationContext);
		}
		public static void Write(this ISettingsRepository repository, ITrialRegistrationReminderSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}
		public static void Write(this ISettingsRepository repository, Action<ITrialRegistrationReminderSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}
		public static void Write(this ISettingsRepository repository, Action<ITrialRegistrationReminderSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}
		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ITrialRegistrationReminderSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
