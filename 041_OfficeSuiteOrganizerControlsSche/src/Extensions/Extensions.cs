/*
 * Two helpers. One tells whether an element is an OccurrenceContainer or sits inside one. The
 * other appends text to a StringBuilder, putting the separator only between non-empty pieces.
 */
using System.Text;
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView.Extensions;

internal static class Extensions
{
    public static bool IsOrChildOfOccurrenceContainer(this DependencyObject dependencyObject)
    {
        // A null element counts as outside any container.
        if (dependencyObject is null)
        {
            return false;
        }

        if (dependencyObject is OccurrenceContainer)
        {
            return true;
        }

        if (dependencyObject.FindParent<OccurrenceContainer>(false) is not null)
        {
            return true;
        }

        return false;
    }

    public static bool AppendIfNotEmptyWithSeparator(
        this StringBuilder sb,
        string text,
        string separator)
    {
        if (!string.IsNullOrEmpty(text))
        {
            // There is no separator before the first piece, so appending "A", "", then "B" with ",
            // " gives "A, B". The return value tells the caller whether anything was added.
            if (sb.Length != 0)
            {
                sb.Append(separator);
            }

            sb.Append(text);
            return true;
        }

        return false;
    }
}
