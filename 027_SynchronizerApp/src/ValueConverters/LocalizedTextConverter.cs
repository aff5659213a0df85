using System;
using System.Globalization;
using MiraLor.Utils.ValueConverters;
using OfficeSuite.Localization;

namespace SynchronizerApp.ValueConverters;

/// <summary>
/// The text of a string id, as the synchroniser localizes its texts (LocalizersRegistry), for the go-premium window's
/// features' DescriptionKey.
/// </summary>
public class LocalizedTextConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string)?.Localize();
}
