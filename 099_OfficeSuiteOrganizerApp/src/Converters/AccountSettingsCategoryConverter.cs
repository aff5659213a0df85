/*
 * Turns an AccountSettingsCategory value into a localized display label for one-way WPF bindings.
 * The General and connection labels come from OfficeStrings, and the Exchange and Graph protocol
 * names come from InternationalStrings. Input that is not a category leaves the binding target
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.App.ViewModels.AccountSettings;
using QuareFen.Localization.Resources;

namespace OfficeSuite.Organizer.App.Converters
{
    public class AccountSettingsCategoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AccountSettingsCategory category)
            {
                // Any enum value outside the four named members throws an ArgumentException that
                // names the value, so no label is shown empty.
                return category switch
                {
                    AccountSettingsCategory.General => OfficeStrings.OSM_AccountSettingsGeneral,
                    AccountSettingsCategory.ImapPop3SmtpConnection => OfficeStrings.OSM_AccountSettingsConnection,
                    AccountSettingsCategory.Exchange => InternationalStrings.OSM_MicrosoftExchangeProtocoName,
                    AccountSettingsCategory.Graph => InternationalStrings.OSM_MicrosoftGraphProtocoName,
                    _ => throw new ArgumentException($"AccountSettingsCategory has an invalid value: {category}")
                };
            }

            // Binding.DoNothing keeps the target's current value, for example while the bound
            // source is still null.
            return Binding.DoNothing;
        }

        /// <summary>
        /// Back-conversion also returns Binding.DoNothing, so the source is never written.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
