/*
 * Keeps the selectable UI languages and the chosen one as static state. The list is built lazily,
 * with localized names when RenriNia.Current exists and blank names otherwise. Its first entry
 * stands for the OS language and is labelled with the matching language. Reading CurrentLanguage
 * resolves the saved setting against that list. Assigning it saves the choice to settings and the
 * registry, and can queue a restart notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Win32;
using MiraLor.Utils;
using OfficeSuite.Localization;

namespace MiraLor
{
	public static class UILanguageManager
	{
		/// <summary>
		/// Starts empty so that the first LanguageList read builds it.
		/// </summary>
		private static List<UILanguageDetails> _languageList = new List<UILanguageDetails>();
		private static UILanguageDetails _language = null;
		public static bool EnableNotification { get; set; }
		public static string TwoLetterLanguageCode { get; set; }

		public static List<UILanguageDetails> LanguageList
		{
			get
			{
				// A list whose second entry has a blank name came from the branch without
				// RenriNia.Current. Such a list is rebuilt on each read until localized names can
				// be produced, and the cached language is reset so it is resolved again against
				// the new list.
				if (_languageList == null || _languageList.Count == 0 || String.IsNullOrEmpty(_languageList[1].UserName)) 
				{
					_languageList = GetLanguageList();
					_language = null;
				}
				return _languageList;
			}

			set { _languageList = value; }
		}

		#region local install

        private const string LocalUserSubKey = @"Software\Quarefen\OfficeSuite";

		private static void WriteLanguageInRegistry(string langCode)
		{
            // Codes taken from the language list are lowercase, so its Chinese entry is written as
            // "zh-cn", and the OS-language entry writes an empty string.
            RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, LocalUserSubKey, "InstallerLanguage", langCode.Replace('_', '-'));
		}

		#endregion local install

		public static UILanguageDetails CurrentLanguage
		{
			get
			{
				if (_language == null)
				{
					UILanguageDetails userDetails = RenriNia.Settings.UserLanguage.Display;
					if (userDetails != null)
					{
						try
						{
							// A saved code that matches no entry makes First throw. The empty
							// catch leaves the field null, so entry 0, the OS language, is used.
							// The match is exact and case-sensitive against the lowercased list
							// codes.
							_language = LanguageList.First(item => item.LangCode == userDetails.LangCode);
						}
						catch
						{}
					}

					if (_language == null)
						_language = LanguageList[0];

				}
				return _language;
			}
			set
			{
				// Settings are written before the registry; assigning an equal value does neither.
				if (_language != value)
				{
					_language = value;
					SetUserLanguage(value);
                    WriteLanguageInRegistry(value.LangCode);
				}
			}
		}

		private static List<UILanguageDetails> GetLanguageList()
		{
			var res = new List<UILanguageDetails>();
			if (RenriNia.Current != null)
			{
				// Entry 0 has an empty code and means "follow the OS language"; its name is
				// extended below.
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageCurrent"), LangCode = string.Empty }); // for OS language mode
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageBG"), LangCode = "BG" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageEN"), LangCode = "EN" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageDE"), LangCode = "DE" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageES"), LangCode = "ES" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageFR"), LangCode = "FR" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageIT"), LangCode = "IT" }); 
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageRU"), LangCode = "RU" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageTH"), LangCode = "TH" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageJA"), LangCode = "JA" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageHI"), LangCode = "HI" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageZH"), LangCode = "ZH_CN" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageHE"), LangCode = "HE" });
				res.Add(new UILanguageDetails { UserName = LocalizersRegistry.Localize("miSystemLanguageAR"), LangCode = "AR" });
			}
			else
			{
                // The installer list has 12 entries, without HE and AR. Its "zh_CN" ends up as
                // "zh_cn", the same as "ZH_CN" in the other branch.
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = string.Empty });           //for the installer
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "BG" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "EN" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "DE" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "ES" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "FR" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "IT" }); 
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "RU" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "TH" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "JA" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "HI" });
                res.Add(new UILanguageDetails { UserName = string.Empty, LangCode = "zh_CN" });
			}

			// Any error while labelling entry 0 is swallowed, and the list is returned as built so
			// far.
			try
			{
				// Example: the UI culture "de-DE" matches "de" by its two-letter name, so entry 0
				// becomes its own name followed by " (", the German name and ")". If nothing
				// matches and RenriNia.Current exists, " - " and the English name are appended
				// instead.
				bool found = false;
				string currentTwoLetterUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
				string currentUserCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
				foreach (var item in res)
				{
					// Codes are lowercased in place, e.g. "ZH_CN" becomes "zh_cn". The culture
					// name check reads the underscore as a hyphen and ignores case, so "zh_cn"
					// matches a culture name like "zh-CN".
					item.LangCode = item.LangCode.ToLowerInvariant();
					if (string.Equals(currentUserCulture, item.LangCode.Replace('_', '-'), StringComparison.OrdinalIgnoreCase) || currentTwoLetterUICulture.CompareTo(item.LangCode) == 0)
						if (String.IsNullOrEmpty(res[0].LangCode))
						{
							res[0].UserName += " (" + item.UserName + ")";
							found = true;
						}
				}

				//If the user's locale is not supported
				if (!found && RenriNia.Current != null)
					res[0].UserName += " - " + LocalizersRegistry.Localize("miSystemLanguageEN");


			}
			catch
			{}

			return res;
		}

		private static void SetUserLanguage(UILanguageDetails parameter)
		{
			UILanguageDetails langName = parameter;

			// Entry 0 and null are both saved as null, which the CurrentLanguage getter turns back
			// into entry 0.
			if (langName == null || langName == LanguageList[0])
				langName = null;

			// Settings are written only when the stored value differs.
			if (RenriNia.Settings.UserLanguage.Display as UILanguageDetails != langName)
			{
				RenriNia.ChangeSettings(
					(settings) =>
					{ 
						settings.UserLanguage.Display = langName;
						return true;
					}
				);
				if (EnableNotification)
					RenriNia.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
					{
						GaldeTix.Show(LocalizersRegistry.Localize("miSettingsSystemRestart"),
							LocalizersRegistry.Localize("miSettingsLanguageSettings"));
					})
					);
			}
		}
	}
}
