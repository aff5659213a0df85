using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace MiraLor.Feedback
{
	/// <summary>
	/// Typed access to the RecordFeedback settings category, which holds the day the user was last
	/// greeted.
	/// </summary>
	public static class IRecordFeedbackGreetingSettingsExtensions
	{
		/// <summary>
		/// Each property maps to a key of the same name in the RecordFeedback category; a property
		/// added here needs an entry in all three dictionaries.
		/// </summary>
		private class IRecordFeedbackGreetingSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IRecordFeedbackGreetingSettings
		{
			public static string CategoryName = "RecordFeedback";
			/// <summary>
			/// Empty, so every property defaults to default(T); LastGreetedLocalDate starts at
			/// DateTime.MinValue, which is never today, so the first run greets.
			/// </summary>
			private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
			private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
				{ { "LastGreetedLocalDate", "LastGreetedLocalDate" } };
			private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key> { { "LastGreetedLocalDate", CreateNewKey("LastGreetedLocalDate") } };
			public DateTime LastGreetedLocalDate
			{
				get { return GetProperty<DateTime>("LastGreetedLocalDate"); }
				set { SetProperty<DateTime>(value, "LastGreetedLocalDate"); }
			}
			protected override T GetDefaultValue<T>(string propertyName)
			{
				if (defaultValues.TryGetValue(propertyName, out var defaultValue))
				{
					return (T)defaultValue;
				}
				return default(T);
			}
			protected override IReadOnlyCollection<Key> GetKeys()
			{
				return propertyNameToKey.Values;
			}
			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}
			public static bool DeclaresKey(string keyName)
			{
				// Lets change notifications from other categories' keys or unknown keys be
				// filtered out.
				return keyNameToPropertyName.ContainsKey(keyName);
			}
			public static string GetPropertyName(string keyName)
			{
				// Throws KeyNotFoundException for an undeclared key; call DeclaresKey first.
				return keyNameToPropertyName[keyName];
			}
			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}
		private class IRecordFeedbackGreetingSettingsFactoryImpl : ISettingsFactory<IRecordFeedbackGreetingSettings>
		{
			public IRecordFeedbackGreetingSettings CreateSettings()
			{
				return new IRecordFeedbackGreetingSettingsImpl();
			}
		}
		private static readonly ISettingsFactory<IRecordFeedbackGreetingSettings> settingsFactory = new IRecordFeedbackGreetingSettingsFactoryImpl();
		/// <summary>
		/// Loads and returns the settings as <typeparamref name="T"/>.
		/// </summary>
		public static T Read<T>(this ISettingsRepository repository)
			where T : class, IRecordFeedbackGreetingSettings
		{
			// The "as" cast gives null when T is not the implementing type rather than throwing.
			return repository.Load(settingsFactory) as T;
		}

		/// <summary>
		/// Loads and returns the settings as <typeparamref name="T"/>.
		/// </summary>
		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
			where T : class, IRecordFeedbackGreetingSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		/// <summary>
		/// Subscribes the specified action to the value change notifications of this settings category.
		/// </summary>
		/// <param name="repository">The settings repository.</param>
		/// <param name="action">The action that will receive the property names of the changed values of this settings category, that are being read-through to.
		/// Note that <paramref name="action"/> will be executed on a non-main thread!</param>
		/// <param name="observeOnSynchronizationContext">The synchronization context used for notifying <paramref name="action"/> for changed values.
		/// If this parameter is <c>null</c>, then <paramref name="action"/> will be notified on the same non-main notifier thread of the repository!
		/// </param>
		/// <returns>A <see cref="IDisposable"/> that should be disposed when receiving notifications is no longer needed,
		/// or in other words, the specified <paramref name="action"/> has to stop receiving notifications for changed settings values of this category.</returns>
		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action,
			SynchronizationContext observeOnSynchronizationContext = null)
			where T : class, IRecordFeedbackGreetingSettings
		{
			return repository.SubscribeForValueChanges(IRecordFeedbackGreetingSettingsImpl.CategoryName, changedKeyNames =>
				{
					// Keys are turned into property names, and the action is skipped when no
					// declared key changed.
					var changedPropertyNames = changedKeyNames
						.Where(IRecordFeedbackGreetingSettingsImpl.DeclaresKey)
						.Select(IRecordFeedbackGreetingSettingsImpl.GetPropertyName)
						.ToList();

					if(changedPropertyNames.Count > 0)
					{
						action(changedPropertyNames);
					}
				},
				observeOnSynchronizationContext);
		}

		/// <summary>
		/// Stores the specified settings. If the settings were not loaded yet, it will be loaded with <see cref="DataLoadingMode.OnlyParameters"/> by default.
		/// </summary>
		public static void Write(this ISettingsRepository repository, IRecordFeedbackGreetingSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		/// <summary>
		/// Loads the settings and then writes them.
		/// </summary>
		public static void Write(this ISettingsRepository repository, Action<IRecordFeedbackGreetingSettings> action,
			DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		/// <summary>
		/// Loads the settings and then writes them.
		/// </summary>
		public static void Write(this ISettingsRepository repository, Action<IRecordFeedbackGreetingSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		/// <summary>
		/// Loads the settings, performs <paramref name="action"/> on them, and stores any changes, all without releasing the lock
		/// for the duration of <paramref name="action"/>.
		/// </summary>
		/// <remarks>
		/// Use this for read-modify-write of a single value when <paramref name="action"/> can possibly be executed concurrently.
		/// In that case, while <paramref name="action"/> is executed no other thread can acquire a lock on <paramref name="repository"/>,
		/// and will wait until this method returns the lock.<br/>
		/// Do not call this method if <paramref name="action"/> needs to retrieve some long-running data;
		/// use other, more fine-grained methods to extract that data instead.
		/// </remarks>
		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IRecordFeedbackGreetingSettings> action)
		{
			// Holds the repository lock while the action runs, so the action must be short and
			// must not take the lock itself.
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
