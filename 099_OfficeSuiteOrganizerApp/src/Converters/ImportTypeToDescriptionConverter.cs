/*
 * Returns the localized description text for an import source type (ICS, VCF or PST/OST file) and
 * supports one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CommonServiceLocator;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using MiraLor.Utils.ValueConverters;

namespace OfficeSuite.Organizer.App.Converters
{
	public class ImportTypeToDescriptionConverter : IValueConverter
	{
		/// <summary>
		/// Resolved through the service locator when the converter is constructed, so the locator
		/// must be set up before XAML creates the converter.
		/// </summary>
		private readonly ILocalizationService localization =
			ServiceLocator.Current.GetInstance<ILocalizationService>();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// This is a direct cast, so a null or non-ImportType value throws here instead of
			// falling back.
			var source = (ImportType)value;

			// Any member other than the three file types throws an ArgumentException.
			string importType = source switch
			{
				ImportType.IcsFile => OfficeStrings.OSM_ImportWizard_ICSFileSourceDescriptionText,
				ImportType.VcfFile => OfficeStrings.OSM_ImportWizard_VCFFileSourceDescriptionText,
				ImportType.PstOstFile => OfficeStrings.OSM_ImportWizard_PSTOSTFileSourceDescriptionText,
				_ => throw new ArgumentException($"Key {source} not supported yet.")
			};

			return importType;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
