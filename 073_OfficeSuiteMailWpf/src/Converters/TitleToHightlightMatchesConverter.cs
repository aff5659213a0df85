/*
 * Multi-binding converter that takes a title string, a TitleDisplayMode and a highlight source, in
 * that order. It returns a HighlightMatches for the title, drawing terms from the "from"
 * highlights when the mode is Senders and from "to" otherwise. Any missing or wrongly typed value
 * gives Binding.DoNothing, so the target keeps its last value.
 */
using System.Windows.Data;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.Converters;

public class TitleToHightlightMatchesConverter : IMultiValueConverter
{
    public object? Convert(object?[]? values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        object result = Binding.DoNothing;

        var title = values[0] as string;

        if (title != null)
        {
            // The second value must be a boxed TitleDisplayMode; a null or any other type skips
            // highlighting.
            if (values[1] is TitleDisplayMode titleDisplayMode)
            {
                var vm = values[2] as ISupportHighlights;

                if (vm is not null)
                {
                    var highlightedText = new HighlightMatches();
                    // Every mode other than Senders is treated as showing recipients.
                    highlightedText.Collection = title.GetMatches(titleDisplayMode == TitleDisplayMode.Senders ? vm?.GetHighlights("from") : vm?.GetHighlights("to"));
                    // The full title is kept alongside the matches, so the view can draw the
                    // highlighted ranges within it.
                    highlightedText.HighlightedText = title;

                    result = highlightedText;
                }
            }
        }

        return result;
    }

    public object?[]? ConvertBack(object value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
