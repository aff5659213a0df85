/*
 * String helpers that repeatedly strip a whole substring from either end, and a Contains with a
 * caller-chosen comparison that accepts a null source.
 */
namespace OfficeSuite.Contacts.Core;

public static class StringExtensions
{
	public static string TrimStart(this string target, string trimString)
	{
		if (string.IsNullOrEmpty(trimString))
		{
			return target;
		}

		var result = target;
		// Removes every leading repeat, so "abab-x" trimmed by "ab" gives "-x"; a null or empty
		// trimString returns target unchanged.
		while (result.StartsWith(trimString))
		{
			result = result.Substring(trimString.Length);
		}

		return result;
	}

	public static string TrimEnd(this string target, string trimString)
	{
		if (string.IsNullOrEmpty(trimString))
		{
			return target;
		}

		var result = target;
		// Drops trailing repeats the same way, so "x-abab" trimmed by "ab" gives "x-".
		while (result.EndsWith(trimString))
		{
			result = result.Substring(0, result.Length - trimString.Length);
		}

		return result;
	}
	
	public static bool Contains(this string? source, string toCheck, StringComparison comp)
		=> source?.IndexOf(toCheck, comp) >= 0;
}
