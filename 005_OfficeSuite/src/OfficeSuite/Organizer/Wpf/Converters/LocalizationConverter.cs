/*
 * Maps a bound value to localized text by inserting it into KeyFormat and looking up the resulting
 * key through an IAppResourcesProvider.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QuareFen.Core.Contracts.Interfaces;
using static CommonServiceLocator.ServiceLocator;

namespace OfficeSuite.Organizer.Wpf.Converters {
	public class LocalizationConverter : IValueConverter {

		/// <summary>
		/// Resolved once from the service locator when the type initializes, so the locator must be
		/// configured before this converter is first used.
		/// </summary>
		private static IAppResourcesProvider appResourcesProvider = Current.GetInstance<IAppResourcesProvider> ();

		/// <summary>
		/// The formatting pattern for translation keys.
		/// </summary>
		public string KeyFormat { get; set; }

		/// <summary>
		/// Convert an object to a localized string.
		/// </summary>
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// With KeyFormat "Status_{0}" and value 3, the key is "Status_3".
			string key = string.Format (KeyFormat, value);
			return GetLocalizedText (key);
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException ();
		}

		public string GetLocalizedText (string resourceKey)
		{
			if (resourceKey == null)
				throw new InvalidOperationException ("No resource key.");

			return appResourcesProvider.GetString (resourceKey);
		}
	}
}
