/*
 * Typed read, write and subscribe helpers over a settings repository for the AI announcement
 * settings. A private factory makes the private settings class, and every helper hands that
 * factory to the repository so stored values load into and save from it. Both properties map to
 * keys in one category, and change notifications map key names back to property names.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using QuareFen.Wpf.Controls.Popups.Abstractions;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings;

public static class IAIAnnouncementSettingsExtensions
{
	/// <summary>
	/// Shared by all helpers, so every load and store builds the same private settings type.
	/// </summary>
	static ISettingsFactory<IAIAnnouncementSettings> settingsFactory = new IAIAnnouncementSettingsFactoryImpl();

	/// <summary>
	/// The "as T" cast gives null unless the loaded object is a T, so in practice T is
	/// IAIAnnouncementSettings or an interface it extends.
	/// </summary>
	public static T? Read<T>(this ISettingsRepository repository) where T : class, IAIAnnouncementSettings
	{
		return repository.Load(settingsFactory) as T;
	}

	public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IAIAnnouncementSettings
	{
		return repository.Load(settingsFactory, dataLoadingMode) as T;
	}

	/// <summary>
	/// The callback gets property names, not raw key names; T only constrains the call.
	/// </summary>
	public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, 
		SynchronizationContext? observeOnSynchronizationContext = null) where T : class?, IAIAnnouncementSettings
	{
		return repository.SubscribeForValueChanges(IAIAnnouncementSettingsImpl.CategoryName, changedKeyNames =>
		{
			// Select is lazy, so names are converted only when the action enumerates them; an
			// unknown key name throws KeyNotFoundException from GetPropertyName.
			action(changedKeyNames.Select(keyName => IAIAnnouncementSettingsImpl.GetPropertyName(keyName)));
		}, observeOnSynchronizationContext);
	}

	/// <summary>
	/// Stores a whole instance, unlike the overloads below, which take an action that changes the
	/// settings.
	/// </summary>
	public static void Write(this ISettingsRepository repository, IAIAnnouncementSettings settings)
	{
		repository.Store(settings, settingsFactory);
	}

	public static void Write(this ISettingsRepository repository, System.Action<IAIAnnouncementSettings> action, DataLoadingMode dataLoadingMode)
	{
		repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
	}

	public static void Write(this ISettingsRepository repository, System.Action<IAIAnnouncementSettings> action)
	{
		repository.LoadAndStore(action, settingsFactory);
	}

	/// <summary>
	/// Same action-based shape as Write, but through the repository's atomic load-and-store call.
	/// </summary>
	public static void ReadWriteAtomic(this ISettingsRepository repository, System.Action<IAIAnnouncementSettings> action)
	{
		repository.LoadAndStoreAtomic(action, settingsFactory);
	}

	private class IAIAnnouncementSettingsFactoryImpl : ISettingsFactory<IAIAnnouncementSettings>
	{
		public IAIAnnouncementSettings CreateSettings()
		{
			return new IAIAnnouncementSettingsImpl();
		}
	}

	/// <summary>
	/// Each property reads and writes through the base class by property name, which GetKey turns
	/// into a key in CategoryName.
	/// </summary>
	private class IAIAnnouncementSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IAIAnnouncementSettings, ISettings
	{
		public static string CategoryName = "IAIAnnouncementSettings";

		/// <summary>
		/// Never filled, so GetDefaultValue always yields default(T): false for
		/// IsAnnouncementDialogDisplayed and DateTime.MinValue for AIElementLastInteraction.
		/// </summary>
		private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

		private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key> { { "IsAnnouncementDialogDisplayed", CreateNewKey("IsAnnouncementDialogDisplayed") }, { "AIElementLastInteraction", CreateNewKey("AIElementLastInteraction") } };

		/// <summary>
		/// Key names equal property names here, so the lookup returns its input for the two known
		/// keys.
		/// </summary>
		private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
	{
		{
			"IsAnnouncementDialogDisplayed",
			"IsAnnouncementDialogDisplayed"
		},
		{
			"AIElementLastInteraction",
			"AIElementLastInteraction"
		}
	};

		public bool IsAnnouncementDialogDisplayed
		{
			get
			{
				return GetProperty<bool>("IsAnnouncementDialogDisplayed");
			}
			set
			{
				SetProperty(value, "IsAnnouncementDialogDisplayed");
			}
		}

		public DateTime AIElementLastInteraction
		{
			get
			{
				return GetProperty<DateTime>("AIElementLastInteraction");
			}
			set
			{
				SetProperty(value, "AIElementLastInteraction");
			}
		}

		private static Key CreateNewKey(string name)
		{
			return new Key(name, CategoryName);
		}

		protected override T GetDefaultValue<T>(string propertyName)
		{
			if (defaultValues.TryGetValue(propertyName, out var value))
			{
				return (T)value;
			}
			return default(T);
		}

		protected override IReadOnlyCollection<Key> GetKeys()
		{
			return propertyNameToKey.Values;
		}

		public static string GetPropertyName(string keyName)
		{
			return keyNameToPropertyName[keyName];
		}

		/// <summary>
		/// Throws KeyNotFoundException for any name other than the two properties.
		/// </summary>
		protected override Key GetKey(string propertyName)
		{
			return propertyNameToKey[propertyName];
		}
	}
}
