/*
 * Gives a settings repository typed read, write and change-notification methods for the
 * "FileOpening" settings category. A private settings class maps its single property to a storage
 * Key, and a shared factory supplies new instances to the repository's Load, Store and
 * LoadAndStore calls. Change subscriptions turn stored key names back into property names, so
 * callers only see names this class declares.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.FileOpening;

internal static class IOpenFileConverterSettingsExtensions
{
	/// <summary>
	/// One factory instance is shared by every read and write below.
	/// </summary>
	static ISettingsFactory<IOpenFileConverterSettings> settingsFactory = new IOpenFileConverterSettingsFactoryImpl();

	private class IOpenFileConverterSettingsFactoryImpl : ISettingsFactory<IOpenFileConverterSettings>
	{
		IOpenFileConverterSettings ISettingsFactory<IOpenFileConverterSettings>.CreateSettings()
		{
			return new IOpenFileConverterSettingsImpl();
		}
	}

	/// <summary>
	/// Three dictionaries link property names, key names and Keys. A new setting needs entries in
	/// keyNameToPropertyName and propertyNameToKey, because GetKey and GetPropertyName index them
	/// directly and throw for an unknown name.
	/// </summary>
	private class IOpenFileConverterSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IOpenFileConverterSettings
	{
		public const string CategoryName = "FileOpening";


		const string PropertyNameConvertAndOpenConfirmationIsDisabled = nameof(ConvertAndOpenConfirmationIsDisabled);

		const string KeyNameConvertAndOpenConfirmationIsDisabled = "ConvertAndOpenConfirmationIsDisabled";


		/// <summary>
		/// Empty, so every property falls back to default(T); ConvertAndOpenConfirmationIsDisabled
		/// reads false until something writes it.
		/// </summary>
		static readonly Dictionary<string, object?> defaultValues = new();

		static readonly Dictionary<string, string> keyNameToPropertyName = new()
		{
			{ KeyNameConvertAndOpenConfirmationIsDisabled, PropertyNameConvertAndOpenConfirmationIsDisabled },
		};

		static readonly Dictionary<string, Key> propertyNameToKey = new()
		{
			{ PropertyNameConvertAndOpenConfirmationIsDisabled, CreateNewKey(KeyNameConvertAndOpenConfirmationIsDisabled) },
		};

		static Key CreateNewKey(string name)
		{
			return new Key(name, CategoryName);
		}


		public bool ConvertAndOpenConfirmationIsDisabled
		{
			get => GetProperty<bool>(PropertyNameConvertAndOpenConfirmationIsDisabled);
			set => SetProperty(value, PropertyNameConvertAndOpenConfirmationIsDisabled);
		}


		protected override T GetDefaultValue<T>(string propertyName)
		{
			if (defaultValues.TryGetValue(propertyName, out var defaultValue))
			{
				return (T)defaultValue!;
			}
			return default!;
		}

		/// <summary>
		/// Hands the repository every Key this category declares.
		/// </summary>
		protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

		public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

		public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

		protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
	}

	/// <summary>
	/// The loaded settings are cast with "as", so the result is null when they are not a T.
	/// </summary>
	public static T? Read<T>(this ISettingsRepository repository) where T : class, IOpenFileConverterSettings
	{
		return repository.Load<IOpenFileConverterSettings>(settingsFactory) as T;
	}

	public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IOpenFileConverterSettings
	{
		return repository.Load<IOpenFileConverterSettings>(settingsFactory, dataLoadingMode) as T;
	}


	public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository,
		Action<IEnumerable<string>> action, System.Threading.SynchronizationContext? observeOnSynchronizationContext = null)
		where T : class, IOpenFileConverterSettings
	{
		// Only key names this class declares are passed on. For
		// ["ConvertAndOpenConfirmationIsDisabled", "Other"] the action gets
		// ["ConvertAndOpenConfirmationIsDisabled"], and for ["Other"] alone the action is not
		// called.
		return repository.SubscribeForValueChanges(IOpenFileConverterSettingsImpl.CategoryName,
			(changedKeyNames) =>
			{
				var changedPropertyNames = changedKeyNames.Where(IOpenFileConverterSettingsImpl.DeclaresKey)
					.Select(IOpenFileConverterSettingsImpl.GetPropertyName).ToList();
				if (changedPropertyNames.Count > 0)
				{
					action(changedPropertyNames);
				}
			}, observeOnSynchronizationContext);
	}


	public static void Write(this ISettingsRepository repository, IOpenFileConverterSettings settings)
	{
		repository.Store(settings, settingsFactory);
	}

	/// <summary>
	/// Loads the settings, lets the action change them, then stores them; the overload below uses
	/// the repository's default loading mode.
	/// </summary>
	public static void Write(this ISettingsRepository repository, Action<IOpenFileConverterSettings> action, DataLoadingMode dataLoadingMode)
	{
		repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
	}

	public static void Write(this ISettingsRepository repository, Action<IOpenFileConverterSettings> action)
	{
		repository.LoadAndStore(action, settingsFactory);
	}


	/// <summary>
	/// Same load, change and store sequence, done through the repository's atomic variant.
	/// </summary>
	public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IOpenFileConverterSettings> action) => repository.LoadAndStoreAtomic(action, settingsFactory);
}
