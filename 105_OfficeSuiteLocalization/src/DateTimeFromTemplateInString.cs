/*
 * Formats a Unix timestamp, given in seconds, with a .NET date format string. The calendar comes
 * from a "calendar=" tag in the locale code, and everything from the last "@" onward is cut off
 * before the culture is built. Only the Japanese calendar path can turn on number localization,
 * and only when the code also contains "numbers=hant" and a localizer is passed; LocalizeNumbers
 * then swaps each digit run for the localizer's text. Any exception while building or using the
 * culture falls back to en-US formatting.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace OfficeSuite.Localization
{
    public static class DateTimeFromTemplateInString
    {
        private static Regex numbers_regex = new Regex("[0-9]+");

        public static string Localize(string templateStr, long dateTime, string localeCode, Func<int, string> numericLocalizer = null)
        {
            if (localeCode == null)
            {
                return string.Empty;
            }
            // The seconds are added to the UTC epoch and the result is converted to the machine's
            // local time, so 86400 gives 2 January 1970 00:00 UTC before that conversion.
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(dateTime);
            time = time.ToLocalTime();
            Boolean shouldLocalizeNumbers = false;
            System.Globalization.Calendar cal;
            // Tags are found anywhere in the string and the first match in this order wins; for
            // example, "ja-JP@calendar=japanese" picks JapaneseCalendar and is cut down to "ja-JP"
            // below.
            if (localeCode.IndexOf("calendar=japanese") != -1)
            {
                cal = new JapaneseCalendar();
                shouldLocalizeNumbers = localeCode.Contains("numbers=hant");
            }
            else if (localeCode.IndexOf("calendar=islamic") != -1)
                cal = new HijriCalendar();
            else if (localeCode.IndexOf("calendar=hebrew") != -1)
                cal = new HebrewCalendar();
            else if (localeCode.IndexOf("calendar=korean") != -1)
                cal = new KoreanCalendar();
            else if (localeCode.IndexOf("calendar=buddhist") != -1)
                cal = new ThaiBuddhistCalendar();
            else
                cal = new GregorianCalendar();

            int i = localeCode.LastIndexOf("@");
            if (i != -1)
            {
                localeCode = localeCode.Substring(0, i);
            }
            try
            {
                CultureInfo info = CultureInfo.CreateSpecificCulture(localeCode);
                info.DateTimeFormat.Calendar = cal;
                string dateStr = time.ToString(templateStr, info);
                if (numericLocalizer != null & shouldLocalizeNumbers)
                {
                    dateStr = LocalizeNumbers(dateStr, numericLocalizer);
                }
                return dateStr;
            }
            catch (Exception)
            {
                // Reached when the culture name is unknown or the chosen calendar is not valid for
                // that culture, among other failures; formatting then uses the en-US default
                // Gregorian calendar.
                return time.ToString(templateStr, new CultureInfo("en-US"));
            }
        }

        /// <summary>
        /// Replaces each run of ASCII digits with the localizer's text. The search resumes just
        /// after each replacement, so text the localizer returns is not matched again.
        /// </summary>
        private static string LocalizeNumbers(string date, Func<int, string> numericLocalizer)
        {
            Match currentMatch = numbers_regex.Match(date);
            while (currentMatch.Success)
            {
                string convertedValue;
                if (int.TryParse(currentMatch.Value, out int parsedValue))
                {
                    convertedValue = numericLocalizer(parsedValue);
                }
                else
                {
                    convertedValue = currentMatch.Value;
                }
                date = date.Remove(currentMatch.Index, currentMatch.Value.Length);
                date = date.Insert(currentMatch.Index, convertedValue);
                currentMatch = numbers_regex.Match(date, currentMatch.Index + convertedValue.Length);
            }
            return date;
        }
    }
}
