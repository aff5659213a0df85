namespace OfficeSuite.Organizer.App.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using CommonServiceLocator;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;
using MiraLor.Localization;

/// <summary>
/// Converts a <see cref="SettingsCategory"/> value to a localized text string.
/// </summary>
public class SettingsCategoryConverter : IValueConverter
{
    #region IValueConverter implementation

    /// <inheritdoc/>
    /// <param name="value">The <see cref="SettingsCategory"/> value to convert.</param>
    /// <param name="targetType">This parameter is ignored.</param>
    /// <param name="parameter">This parameter is ignored.</param>
    /// <param name="culture">This parameter is ignored.</param>
    /// <returns>
    /// The localized name of the category, or <see cref="Binding.DoNothing"/>.
    /// </returns>
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Only categories listed in the map are converted; None, unlisted values and null all
        // return Binding.DoNothing, which leaves the target's current value unchanged.
        if (value is SettingsCategory category
            && settingsCategoryToLocalizedStringKey.TryGetValue(category, out var key)) {
            // The localization service is resolved on every conversion, so the service locator
            // must be ready before any binding using this converter is evaluated.
            return ServiceLocator.Current.GetInstance<ILocalization>()
                .Localize(key);
        }

        return Binding.DoNothing;
    }

    /// <inheritdoc/>
    /// <param name="value">This parameter is ignored.</param>
    /// <param name="targetType">This parameter is ignored.</param>
    /// <param name="parameter">This parameter is ignored.</param>
    /// <param name="culture">This parameter is ignored.</param>
    /// <returns>
    /// Always <see cref="Binding.DoNothing"/>.
    /// </returns>
    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
        => Binding.DoNothing;

    #endregion

    /// <summary>
    /// A new category needs an entry here, otherwise it converts to Binding.DoNothing. For example,
    /// Mail maps to the key "OSM_SettingsCategory_Mail", which is then localized.
    /// </summary>
    private static Dictionary<SettingsCategory, string> settingsCategoryToLocalizedStringKey =
        new()
        {
            [SettingsCategory.General] = "OSM_SettingsCategory_General",
            [SettingsCategory.Mail] = "OSM_SettingsCategory_Mail",
            [SettingsCategory.Calendar] = "OSM_SettingsCategory_Calendar",
        };
}
