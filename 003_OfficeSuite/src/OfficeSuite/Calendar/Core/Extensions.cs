using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Evaluation;

namespace OfficeSuite.Calendar.Core
{
    public static class DayOfWeekExtensions
    {
        public static System.DayOfWeek AddOffset(this System.DayOfWeek dayOfWeek, int daysOffset)
        {
            var weekDays = (System.DayOfWeek[])System.Enum.GetValues(typeof(System.DayOfWeek));; //extract all 7 days of a week (Sunday through Saturday)
            var index = (System.Array.IndexOf(weekDays, dayOfWeek) + daysOffset) % weekDays.Length; //get the index of the target day in the week (SU = 0, MO = 1, TU = 2, ...., SA = 6)
            // C# % keeps the sign of the dividend, so index lies between -6 and 6; adding the
            // length wraps negatives. Example: Sunday (0) with offset -9 gives -9 % 7 = -2, and 7
            // - 2 = 5 is Friday.
            return index >= 0
                       ? weekDays[index]
                       : weekDays[weekDays.Length + index];
        }
    }
}

namespace OfficeSuite.Calendar.Core
{
    public static class RecurringComponentExtensions
    {
        public static IList<AlarmOccurrence> TruePollAlarms(this RecurringComponent component, CalDateTime startTime, CalDateTime endTime)
        {
            // only include the alarms explicitly occuring within the range
            return component.PollAlarms(startTime, endTime)
                .Where(a => a.DateTime.AsUtc >= startTime.AsUtc && a.DateTime.AsUtc <= endTime.AsUtc)
                .ToList();
        }
    }
}

namespace OfficeSuite.Calendar.Core
{
    static class StringExtensions
    {
		public static TEnum ToEnum<TEnum>(this string target, TEnum defaultValue = default(TEnum)) where TEnum : struct, System.IConvertible
		{
			// The generic constraint cannot require an enum, so this is checked at runtime.
			if (!typeof(TEnum).IsEnum)
			{
				throw new System.ArgumentException("Type must be an enumerated type.");
			}

			TEnum outp;
			// Matching ignores case. Null or unmatched text gives defaultValue instead of
			// throwing.
			if (!System.Enum.TryParse<TEnum>(target, true, out outp))
			{
				outp = defaultValue;
			}

			return outp;
		}

		/// <summary>
		/// Escapes a string input with the specified escape character and delimiters
		/// </summary>
		/// <param name="input">Input string</param>
		/// <param name="escape">Escape character</param>
		/// <param name="delimiters">Delimiter characters</param>
		/// <returns>Escape string</returns>
        public static string Escape(
			this string input,
			char escape,
			params char[] delimiters)
		{
			foreach (var delimiter in delimiters)
			{
				input = input.Replace(delimiter.ToString(), new string(new[] { escape, delimiter }));
			}

			return input;
		}

	    public static IEnumerable<string> Tokenize(this string input, char separator, char escape)
	    {
		    if (input == null)
		    {
			    yield break;
		    }

		    var buffer = new StringBuilder();
		    var escaping = false;
		    for (int i = 0; i < input.Length; i++)
		    {
			    if (escaping)
			    {
				    buffer.Append(input[i]);
				    escaping = false;
			    }
			    else if (input[i] == escape && i + 1 < input.Length && input[i + 1] == separator)
			    {
				    escaping = true;
			    }
			    else if (input[i] == separator)
			    {
				    yield return buffer.Flush();
			    }
			    else
			    {
				    buffer.Append(input[i]);
			    }
		    }

		    // A trailing separator closes an empty last token, so "a," yields "a" and "". Empty
		    // input yields nothing.
		    if (buffer.Length > 0 || (input.Length > 0 && input[input.Length - 1] == separator))
		    {
			    yield return buffer.Flush();
		    }
	    }

		/// <summary>
		/// Converts StringBuilder content into a string and clears the StringBuilder
		/// </summary>
		/// <param name="stringBuilder">StringBuilder</param>
		/// <returns>StringBuilder content</returns>
	    public static string Flush(this StringBuilder stringBuilder)
	    {
		    var outp = stringBuilder.ToString();
		    // Clearing after ToString lets Tokenize reuse one buffer for every token.
		    stringBuilder.Clear();
		    return outp;
	    }
	}
}
