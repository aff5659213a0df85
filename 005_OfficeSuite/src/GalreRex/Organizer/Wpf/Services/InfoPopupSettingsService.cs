/*
 * Stores each info popup's state by name in a dictionary inside Wpf.MiraLor.RenriNia's module
 * settings, as the enum's integer value written as text. Saving goes through
 * ChangeModuleSettingsAsync with a callback that reports whether anything changed. Reading falls
 * back to InfoPopupState.None when the dictionary, the key or a parseable number is missing.
 */
using System;
using System.Collections.Generic;

using GalreRex.Framework.Wpf.Controls.Popups;

namespace GalreRex.Organizer.Wpf.Services
{
	class InfoPopupSettingsService : IInfoPopupSettingsService
	{
		public async System.Threading.Tasks.Task SavePopupState(string popupName, InfoPopupState infoPopupState)
		{
			if (string.IsNullOrEmpty(popupName))
				throw new ArgumentNullException("popupName");

			await Wpf.MiraLor.RenriNia.ChangeModuleSettingsAsync(setting => SavePopupInternal(setting, popupName, infoPopupState));
		}

		public InfoPopupState ReadPopupState(string popupName)
		{
			var setting = Wpf.MiraLor.RenriNia.ModuleSettings;
			var savedState = ReadPopupInfoInternal(setting, popupName);

			return savedState;
		}

		private bool SavePopupInternal(dynamic setting, string popupKey, InfoPopupState popupState)
		{
			// Example: a state whose value is 2 is stored as "2"; saving "2" again returns false
			// and leaves the settings untouched.
			var popupStateValue = ((int)popupState).ToString();
			// If no dictionary exists yet, a new one is created and assigned back to the settings
			// below.
			var allPopups = (setting.InfoPopups as Dictionary<string, string>) ?? new Dictionary<string, string>();
			if (allPopups.ContainsKey(popupKey) && string.Compare(allPopups[popupKey], popupStateValue) == 0)
			{
				return false; // no change made
			}

			allPopups[popupKey] = popupStateValue;
			setting.InfoPopups = allPopups;
			return true;
		}

		private InfoPopupState ReadPopupInfoInternal(dynamic setting, string key)
		{
			var savedState = InfoPopupState.None;
			var infos = setting.InfoPopups as Dictionary<string, string>;
			if (infos != null)
			{
				string record;
				int valueToCopyInt;
				if (infos.TryGetValue(key, out record))
				{
					if (int.TryParse(record, out valueToCopyInt))
					{
						savedState = (InfoPopupState)valueToCopyInt;
					}
				}
			}

			return savedState;
		}
	}
}
