/*
 * A one-way WPF converter from a ServerProviderType to the provider label shown in the setup
 * wizard. The listed providers get fixed brand names. Anything else falls back to the localized
 * generic mail label from OfficeStrings. ConvertBack throws, so any binding that uses this
 * converter must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Localization.Resources;

namespace OfficeSuite.Organizer.App.Wizard.Converters
{
    /// <summary>
    /// Maps a provider type to the name shown in the setup wizard. Microsoft365Exchange and
    /// Microsoft365Graph share one label, "Microsoft 365".
    /// </summary>
    public class OAuthProviderTypeToStringConverter : IValueConverter
    {
        public object Convert(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            // The pattern test sends null and boxed values of any other type straight to the
            // fallback label.
            if (value is ServerProviderType type)
            {
                switch (type)
                {
                    case ServerProviderType.Gmail:
                        return "Gmail";
                    case ServerProviderType.Microsoft365Exchange:
                    case ServerProviderType.Microsoft365Graph:
                        return "Microsoft 365";
                    case ServerProviderType.OutlookHotmail:
                        return "Outlook/Hotmail";
                    case ServerProviderType.Yahoo:
                        return "Yahoo";
                    case ServerProviderType.Aol:
                        return "Aol";
                    case ServerProviderType.OnPremiseExchange:
                        return "Exchange";
                }
            }

            // This line is also reached by any enum member the switch does not list.
            return OfficeStrings.OSM_Wizard_Mail;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
