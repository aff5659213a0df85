/*
 * Combines a highlighted text with the view model's highlight terms into a HighlightMatches object
 * for display, and works in one direction only.
 */
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class AppointmentLightHightlightMatchesConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        // A value of the wrong type, or a missing parameter, yields DoNothing and keeps the
        // current target value.
        if (values[0] is not string highlightedText)
        {
            return Binding.DoNothing;
        }

        if (values[1] is not ISupportHighlights viewModel)
        {
            return Binding.DoNothing;
        }

        // The parameter names the view model properties to search, separated by commas;
        // "Subject,Location" becomes two names, and the entries are not trimmed.
        if (parameter is not string propertiesParameterString)
        {
            return Binding.DoNothing;
        }

        return new HighlightMatches
        {
            Collection = SearchKeywordsUtils.GetMatches(highlightedText, viewModel?.GetHighlights(propertiesParameterString.Split(','))),
            HighlightedText = highlightedText
        };
    }

    public object[] ConvertBack(object? value, Type[]? targetTypes, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
