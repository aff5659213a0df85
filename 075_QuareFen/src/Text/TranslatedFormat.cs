namespace QuareFen.Text
{
    using System;
    using System.Globalization;

    public static class TranslatedFormat
    {
        /// <summary>
        /// Formats the specified composite format string using the provided arguments and the current culture.
        /// </summary>
        /// <remarks>This method is useful when you want to generate user-facing messages that may
        /// require culture-specific formatting, as it handles formatting errors or null format strings gracefully
        /// without throwing exceptions.</remarks>
        /// <param name="format">The composite format string to use. If null, the method returns null.</param>
        /// <param name="arguments">An array of objects to format. Cannot be null.</param>
        /// <exception cref="ArgumentNullException">Thrown when the arguments parameter is null.</exception>
        /// <returns>A string containing the formatted result, or null if the format string is null or a formatting error occurs.</returns>
        public static string? Compose(string? format, params object[] arguments)
        {
            // This check comes first, so null arguments throw even when format is null.
            ArgumentNullException.ThrowIfNull(arguments, nameof(arguments));

            if (format == null)
            {
                return null;
            }

            try
            {
                // A placeholder beyond the arguments, e.g. "{1}" with one argument, raises
                // FormatException and yields null.
                return string.Format(CultureInfo.CurrentCulture, format, arguments);
            }
            catch (FormatException)
            {
                // Callers must handle null here; other exception types, such as from an argument's
                // ToString, still propagate.
                return null;
            }
        }
    }
}
