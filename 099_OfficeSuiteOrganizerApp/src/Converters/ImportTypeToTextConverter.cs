/*
 * Picks the localized short label for an import source type. It then passes the label through a
 * bidirectional string converter that is set for right-to-left text inside a left-to-right
 * environment, and returns what that converter produces.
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
	public class ImportTypeToTextConverter : IValueConverter
	{
		/// <summary>
		/// Resolved from the service locator when the converter is constructed, so the locator must
		/// already be configured.
		/// </summary>
		private readonly ILocalizationService localization =
			ServiceLocator.Current.GetInstance<ILocalizationService>();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// This is a direct cast, so a null or non-ImportType value throws an exception.
			var source = (ImportType)value;

			string importType = source switch
			{
				ImportType.IcsFile => OfficeStrings.OSM_ImportWizard_ICSFileSourceText,
				ImportType.VcfFile => OfficeStrings.OSM_ImportWizard_VCFFileSourceText,
				ImportType.PstOstFile => OfficeStrings.OSM_ImportWizard_PSTOSTFileSourceText,
				_ => throw new ArgumentException($"Key {source} not supported yet.")
			};

			// A new bidirectional converter is built on each call, and its result, not necessarily
			// the plain label, is returned.
			var bidirectionalStringConverter = new BidirectionalStringConverter() { FlowDirectionProblem = FlowDirectionProblem.RtlInLtrEnvironment };
			return bidirectionalStringConverter.Convert(importType, targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
