/*
 * Layout helpers for timeline panels.
 */
namespace OfficeSuite.Calendar.Controls.Timeline;
using System;
using System.Windows;

internal static class Utils
{
    /// <summary>
    /// Measure can pass infinite sizes; each infinite dimension becomes 0, finite ones pass
    /// unchanged.
    /// </summary>
    public static Size EnsureNoInfinity(Size availableSize)
    {
        var width = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;
        var height = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;
        return new Size(width, height);
    }

    /// <summary>
    /// True for any time from 00:00 through 00:59.
    /// </summary>
    public static bool IsFirstHourOfTheDay(this DateTime dateTime)
    {
        return dateTime.Hour == 0;
    }
}
