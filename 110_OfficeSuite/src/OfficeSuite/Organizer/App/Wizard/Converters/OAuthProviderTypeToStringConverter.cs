/*
 * Names the sign-in provider for display. Gmail shows as "Google" and Outlook as "Microsoft". Any
 * other value, including null or an object that is not a provider type, shows a localized text
 * fetched by key through the service locator on each call. Conversion back is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MiraLor.Localization;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.App.Wizard.Converters
{
	public class OAuthProviderTypeToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			object obj;
			if ((obj = value) is ServerProviderType)
			{
				switch ((ServerProviderType)obj)
				{
				case ServerProviderType.Gmail:
					return "Google";
				case ServerProviderType.Outlook:
					return "Microsoft";
				}
			}
			return CommonServiceLocator.ServiceLocator.Current.GetInstance<ILocalization>().Localize("OSM_Wizard_Mail");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
