/*
 * Extension methods on ISettingsRepository read, write and watch three settings, two DateTime
 * values and one bool, stored under a single category. Each repository call passes the shared
 * factory, which creates the private Settings subclass; that subclass maps each property name to a
 * storage key in CategoryName and supplies default values. Change subscriptions receive raw key
 * names for the category, keep only the declared ones, convert them to property names and call
 * back only when some remain. All lookup tables are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OfficeSuite.Settings;

public static class ITelreZoSettingsExtensions
{
	private class ITelreZoSettingsFactoryImpl : QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<ITelreZoSettings>
	{
		public ITelreZoSettings CreateSettings()
		{
			return new ITelreZoSettingsImpl();
		}
	}

	private class ITelreZoSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ITelreZoSettings
	{
		/// <summary>
		/// Static initializers run in textual order, so this must stay above propertyNameToKey; the
		/// keys copy the category at type initialization, and subscriptions read it again later.
		/// </summary>
		public static string CategoryName = nameof(ITelreZoSettings);

		private static QuareFen.LocalStorage.Key CreateNewKey(string name)
		{
			return new QuareFen.LocalStorage.Key(name, CategoryName);
		}

		/// <summary>
		/// Empty, so GetDefaultValue always falls back to default(T): DateTime.MinValue for both
		/// dates and false for SetupDriveNotNowSelected.
		/// </summary>
		private static Dictionary<string, object?> defaultValues = [];

		/// <summary>
		/// Key names equal property names here, so the translation for change notifications is the
		/// identity for these three entries.
		/// </summary>
		private static Dictionary<string, string> keyNameToPropertyName = new()
		{
			{ nameof(DownloadDriveCardClosedDateTime), nameof(DownloadDriveCardClosedDateTime) },
			{ nameof(DriveCardClosedDateTime), nameof(DriveCardClosedDateTime) },
			{ nameof(SetupDriveNotNowSelected), nameof(SetupDriveNotNowSelected) },
		};

		/// <summary>
		/// Each key's name is its property name and its category is CategoryName, e.g.
		/// ("DriveCardClosedDateTime", "ITelreZoSettings").
		/// </summary>
		static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new()
		{
			{ nameof(DownloadDriveCardClosedDateTime), CreateNewKey(nameof(DownloadDriveCardClosedDateTime)) },
			{ nameof(DriveCardClosedDateTime), CreateNewKey(nameof(DriveCardClosedDateTime)) },
			{ nameof(SetupDriveNotNowSelected), CreateNewKey(nameof(SetupDriveNotNowSelected)) },
		};

		/// <inheritdoc/>
		public DateTime DownloadDriveCardClosedDateTime
		{
			get => GetProperty<DateTime>();
			set => SetProperty<DateTime>(value);
		}

		/// <inheritdoc/>
		public DateTime DriveCardClosedDateTime
		{
			get => GetProperty<DateTime>();
			set => SetProperty<DateTime>(value);
		}

		/// <inheritdoc/>
		public bool SetupDriveNotNowSelected
		{
			get => GetProperty<bool>();
			set => SetProperty<bool>(value);
		}

		/// <summary>
		/// A property whose name is absent from defaultValues gets default(T); a stored default of
		/// the wrong type would throw InvalidCastException at the cast.
		/// </summary>
		protected override T GetDefaultValue<T>(string propertyName)
		{
			if (defaultValues.TryGetValue(propertyName, out object? value))
			{
				return (T)value!;
			}

			return default(T)!;
		}

		protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
		{
			return propertyNameToKey.Values;
		}

		/// <summary>
		/// Filters change notifications, so changed keys of other settings sharing this category
		/// are dropped.
		/// </summary>
		public static bool DeclaresKey(string keyName)
		{
			return keyNameToPropertyName.TryGetValue(keyName, out _);
		}

		/// <summary>
		/// The indexer throws KeyNotFoundException for unknown names, which is why the subscription
		/// calls DeclaresKey first.
		/// </summary>
		public static string GetPropertyName(string keyName)
		{
			return keyNameToPropertyName[keyName];
		}

		/// <summary>
		/// Also throws KeyNotFoundException for a property name without an entry in
		/// propertyNameToKey.
		/// </summary>
		protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
		{
			return propertyNameToKey[propertyName];
		}
	}

	private static QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<ITelreZoSettings> settingsFactory = new ITelreZoSettingsFactoryImpl();

	/// <summary>
	/// Reads settings from the repository.
	/// </summary>
	public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository) where T : class, ITelreZoSettings
	{
		// The as cast yields null rather than throwing when the loaded object is not a T.
		return repository.Load(settingsFactory) as T;
	}

	public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) where T : class, ITelreZoSettings
	{
		return repository.Load(settingsFactory, dataLoadingMode) as T;
	}

	/// <summary>
	/// Subscribes for notifications when settings are changed via other repository instance.
	/// </summary>
	/// <typeparam name="T">Custom settings class.</typeparam>
	/// <param name="repository">Current settings repository.</param>
	/// <param name="action">Action that is executed when changes have been detected.</param>
	/// <returns>Subscription disposable.</returns>
	public static IDisposable SubscribeForNotifications<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext? observeOnSynchronizationContext = null) where T : class, ITelreZoSettings
	{
		return repository.SubscribeForValueChanges(
			ITelreZoSettingsImpl.CategoryName,
			changedKeyNames =>
				{
					// For changed keys ["DriveCardClosedDateTime", "Other"] this gives
					// ["DriveCardClosedDateTime"]; ToList materializes it so Count and the
					// callback see the same list.
					var changedPropertyNames = changedKeyNames.Where(ITelreZoSettingsImpl.DeclaresKey).Select(ITelreZoSettingsImpl.GetPropertyName).ToList();
					if (changedPropertyNames.Count > 0)
					{
						action(changedPropertyNames);
					}
				},
			observeOnSynchronizationContext);
	}

	/// <summary>
	/// Writes settings to the repository.
	/// </summary>
	public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, ITelreZoSettings settings)
	{
		// Stores the given settings object as is, with no prior load.
		repository.Store(settings, settingsFactory);
	}

	public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, Action<ITelreZoSettings> action, QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode)
	{
		// Loads the current values, lets the action change them, then stores the result.
		repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
	}

	public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, Action<ITelreZoSettings> action)
	{
		repository.LoadAndStore(action, settingsFactory);
	}

	public static void ReadWriteAtomic(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, Action<ITelreZoSettings> action)
	{
		// Same load, modify and store sequence as Write(action), but through LoadAndStoreAtomic.
		repository.LoadAndStoreAtomic(action, settingsFactory);
	}
}
