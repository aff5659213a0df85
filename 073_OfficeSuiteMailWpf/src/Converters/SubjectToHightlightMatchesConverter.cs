/*
 * Multi-binding converter that pairs a subject string at index 0 with a view model at index 1 and,
 * when that model implements ISupportHighlights, returns a HighlightMatches holding the subject
 * and its matches for the "subject" highlight key. Otherwise it returns Binding.DoNothing.
 */
using System.Windows.Data;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.Converters;

public class SubjectToHightlightMatchesConverter : IMultiValueConverter
{
    public object? Convert(object?[]? values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Binding.DoNothing leaves the target showing its previous value when the inputs are
        // unusable.
        object result = Binding.DoNothing;

        var subject = values[0] as string;

        if (subject is not null)
        {
            var vm = values[1] as ISupportHighlights;
            if (vm is not null)
            {
                var highlightedText = new HighlightMatches();
                // GetMatches finds the "subject" highlight terms within this subject text.
                highlightedText.Collection = subject.GetMatches(vm?.GetHighlights("subject"));
                highlightedText.HighlightedText = subject;

                result = highlightedText;
            }
        }

        return result;
    }

    public object?[]? ConvertBack(object value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
