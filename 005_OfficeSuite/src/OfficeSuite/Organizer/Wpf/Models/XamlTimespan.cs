using System;

namespace OfficeSuite.Organizer.Wpf.Models
{
    /// <summary>
    /// Timespan containing a format string. Usefull for displaying short spans as: 1m 30s
    /// </summary>
    /// <remarks>
    /// In some cases we need to display data such as:
    /// 12 Hours
    /// 30 Minutes
    /// If we would display time as timespan we could have it as regular format: 00:30:00, on format: 1h 30m
    /// Or, 20 seconds:
    /// 00:00:20
    /// </remarks>
    public class XamlTimespan
    {
        /// <summary>
        /// The value to be formated
        /// </summary>
        public TimeSpan Value { get; set; }

        /// <summary>
        /// Format string as for example: hh\h\ mm\m\ ss\s
        /// </summary>
        public string? Format { get; set; }

        /// <summary>
        /// Written suffix after the formatted string
        /// Usefull when one needs to speak about round ups
        /// As for example: 30 minutes more
        /// Or, "30 seconds lapsed"
        /// </summary>
        public string? Suffix { get; set; }

        public string? OverrideDisplayValue { get; set; }

        /// <summary>
        /// Returns the override value when set, otherwise the formatted value followed by the suffix
        /// </summary>
        public string? DisplayValue
        {
            get
            {
                // A non-blank override wins outright, and the suffix is not appended to it.
                if(!string.IsNullOrWhiteSpace(OverrideDisplayValue))
                    return OverrideDisplayValue;

                // A null or empty Format gives the constant form, for example 00:30:00. A custom
                // format needs escaped literals: 90 minutes with hh\h\ mm\m gives "01h 30m". An
                // invalid format throws FormatException.
                string formattedValue = Value.ToString(Format);

                // The suffix follows after one space, so "01h 30m" with "more" gives "01h 30m
                // more".
                if(!string.IsNullOrWhiteSpace(Suffix))
                    formattedValue += " " + Suffix;

                return formattedValue;
            }
        }
    }
}
