/*
 * An immutable positional record of a date, its text and a compression level.
 */
using System;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public record TimeIndicatorDataContext(DateTime DateTime, string Value, int CompressionLevel);
}
