using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
	// HOWTO USE:
	// (1) Get access to specific settings companion:              var setting = repository.Read<IThemeSettings>();
	// (2) Get settings-specific value under specific key:         value = setting.KeyName;
	// (3) Set settings-specific value under specific key:         setting.KeyName = value;
	// (4) Store all settings-specific keys after writing values:  repository.Write(setting);
	public static partial class IThemeSettingsExtensions
	{
		/// <summary>
		/// One shared factory serves every Read and Write, so all of them create the same
		/// implementation type.
		/// </summary>
		private static ISettingsFactory<IThemeSettings> settingsFactory = new IThemeSettingsFactoryImpl();

		/// <summary>
		/// Returns null when T is a type other than the loaded implementation, because of the "as"
		/// cast.
		/// </summary>
		public static T Read<T>(this ISettingsRepository repository) where T : class, IThemeSettings => repository.Load<IThemeSettings>(settingsFactory) as T;
		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IThemeSettings => repository.Load<IThemeSettings>(settingsFactory, dataLoadingMode) as T;

		/// <summary>
		/// Subscribes for change notifications targeting this settings companion.
		/// </summary>
		/// <param name="observeOnSynchronizationContext">Optional. If not specified the notifications are sent over empty <see cref="SynchronizationContext.Current"/>.</param>
		/// <param name="action">
		/// Specified callback passes <see cref="IEnumerable{T}"/> of property names.
		/// Dispose the returned <see cref="IDisposable"/> to unsubscribe.
		/// </param>
		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IThemeSettings => repository.SubscribeForValueChanges(IThemeSettingsImpl.CategoryName, changedKeyNames =>
		{
			// Changed keys in the category that are not declared here are dropped, and stored key
			// names become property names; for example, "SavedThemeColorSets2" is reported as
			// "SavedThemeColorSets".
			var changedSettingsPropertyNames = changedKeyNames.Where(IThemeSettingsImpl.DeclaresKey).Select(IThemeSettingsImpl.GetPropertyName).ToList();
			// Skips the callback when none of the changed keys belong to this settings type, so
			// the action never receives an empty list.
			if (changedSettingsPropertyNames.Count > 0)
			{
				action(changedSettingsPropertyNames);
			}
		}, observeOnSynchronizationContext);

		/// <summary>
		/// Writes the values currently held by the given instance.
		/// </summary>
		public static void Write(this ISettingsRepository repository, IThemeSettings settings) => repository.Store(settings, settingsFactory);

		// HOWTO USE:
		// (1) Get access to specific settings companion: var setting = repository.Read<IThemeSettings>();
		// (2) Pass a lambda containing any settings manipulation you plan:
		//		repository.Write(setting => {
		//			...loading of values...
		//			...calculation with values...
		//			...storing of result(s)...
		//		});
		public static void Write(this ISettingsRepository repository, Action<IThemeSettings> action, DataLoadingMode dataLoadingMode) => repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		/// <summary>
		/// Runs the action with the default loading mode of the LoadAndStore overload.
		/// </summary>
		public static void Write(this ISettingsRepository repository, Action<IThemeSettings> action) => repository.LoadAndStore(action, settingsFactory);

		// Advanced usage. Beware not only of races, but also deadlocks!!!
		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IThemeSettings> action) => repository.LoadAndStoreAtomic(action, settingsFactory);
	}
}
