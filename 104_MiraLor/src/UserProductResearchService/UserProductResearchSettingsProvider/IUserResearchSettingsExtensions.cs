/*
 * Extension methods on ISettingsRepository read, write and watch a settings group with two int
 * values in the "UserResearch" category. Each method hands the repository one shared factory,
 * which builds the nested settings class. That class keeps static maps between property names and
 * storage keys, built once in its static constructor. Its overrides of GetKey, GetKeys and
 * GetDefaultValue give the base Settings class the keys and defaults it asks for. Change
 * notifications arrive as key names; they are filtered to the keys this group declares and turned
 * back into property names before the caller's action runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using QuareFen;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace MiraLor.UserProductResearchService.UserProductResearchSettingsProvider
{
	internal static class IUserResearchSettingsExtensions
	{
		/// <summary>
		/// The single instance in settingsFactory is passed to every repository call, so each call
		/// gets a fresh IUserResearchSettingsImpl.
		/// </summary>
		private class IUserResearchSettingsFactoryImpl : ISettingsFactory<IUserResearchSettings>
		{
			public IUserResearchSettings CreateSettings()
			{
				return new IUserResearchSettingsExtensions.IUserResearchSettingsImpl();
			}
		}

		private class IUserResearchSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IUserResearchSettings, ISettings
		{
			/// <summary>
			/// The keys made by CreateNewKey and the category filter in SubscribeForNotifications
			/// both use this name, so the two stay in step only while they share it.
			/// </summary>
			public new static string CategoryName = "UserResearch";

			/// <summary>
			/// Nothing is ever added here, so GetDefaultValue always falls back to default(T); for
			/// both int properties that means 0.
			/// </summary>
			private static Dictionary<string, object> defaultValues;

			private static Dictionary<string, Key> propertyNameToKey;

			private static Dictionary<string, string> keyNameToPropertyName;

			/// <summary>
			/// SubscribeForNotifications calls this as a filter before GetPropertyName, because the
			/// indexer there throws KeyNotFoundException for an undeclared key name.
			/// </summary>
			public static bool DeclaresKey(string keyName)
			{
				return keyNameToPropertyName.ContainsKey(keyName);
			}

			public static string GetPropertyName(string keyName)
			{
				return keyNameToPropertyName[keyName];
			}

			public int ProductLaunches
			{
				get => GetProperty<int>("ProductLaunches");
				set => SetProperty<int>(value, propertyName: "ProductLaunches");
			}

			public int HandledResearchVersion
			{
				get => GetProperty<int>("HandledResearchVersion");
				set => SetProperty<int>(value, propertyName: "HandledResearchVersion");
			}

			/// <summary>
			/// The cast through object is an unboxing, so a stored default must be boxed as exactly
			/// T; an int default read as long would throw InvalidCastException.
			/// </summary>
			protected override T GetDefaultValue<T>(string propertyName)
			{
				if (defaultValues.TryGetValue(propertyName, out object defaultValue))
				{
					return (T)((object)defaultValue);
				}

				return default(T);
			}

			protected override IReadOnlyCollection<Key> GetKeys()
			{
				return propertyNameToKey.Values;
			}

			/// <summary>
			/// Throws KeyNotFoundException for any name other than the two declared properties.
			/// </summary>
			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}

			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}

			/// <summary>
			/// Runs once, before the first use of any static member. The dictionaries must be
			/// filled here because DeclaresKey, GetKey and GetKeys read them without null checks.
			/// </summary>
			static IUserResearchSettingsImpl()
			{
				defaultValues = new Dictionary<string, object>();
				keyNameToPropertyName = new Dictionary<string, string>();
				keyNameToPropertyName = new Dictionary<string, string>
				{
					{ "ProductLaunches", "ProductLaunches" },
					{ "HandledResearchVersion", "HandledResearchVersion" }
				};
				propertyNameToKey = new Dictionary<string, Key>
				{
					{ "ProductLaunches", CreateNewKey("ProductLaunches") },
					{ "HandledResearchVersion", CreateNewKey("HandledResearchVersion") }
				};
			}
		}

		private static ISettingsFactory<IUserResearchSettings> settingsFactory = new IUserResearchSettingsFactoryImpl();

		/// <summary>
		/// The `as` cast returns null, rather than throwing, when the loaded object is not a T.
		/// </summary>
		public static T Read<T>(this ISettingsRepository repository) where T : class, IUserResearchSettings
		{
			return repository.Load(settingsFactory) as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IUserResearchSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		/// <summary>
		/// Example: if the keys "ProductLaunches" and "Other" change, the action gets
		/// ["ProductLaunches"]; if none of the changed keys are declared here, the action is not
		/// called at all. The type argument T is not used in the body.
		/// </summary>
		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IUserResearchSettings
		{
			return repository.SubscribeForValueChanges(IUserResearchSettingsExtensions.IUserResearchSettingsImpl.CategoryName, delegate (IEnumerable<string> changedKeyNames)
			{
				List<string> changedProperties = changedKeyNames.Where(new Func<string, bool>(IUserResearchSettingsExtensions.IUserResearchSettingsImpl.DeclaresKey)).Select(new Func<string, string>(IUserResearchSettingsExtensions.IUserResearchSettingsImpl.GetPropertyName)).ToList();
				if (changedProperties.Count > 0)
				{
					action(changedProperties);
				}
			}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IUserResearchSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IUserResearchSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		/// <summary>
		/// UserResearchSettingsProvider's setters use this overload, passing a lambda that assigns
		/// a single property.
		/// </summary>
		public static void Write(this ISettingsRepository repository, Action<IUserResearchSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IUserResearchSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
