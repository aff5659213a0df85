/*
 * Turns escaped and markup line-break forms in a string into Environment.NewLine. Null, empty or
 * whitespace-only input returns an empty string. Other input has each form replaced in turn, with
 * the order chosen so that two-part breaks count once.
 */
using System;

namespace OfficeSuite.Mail.Common.Extensions;

public static class StringExtensions
{
	public static string InsertNewLines(this string value)
	{
		var result = string.Empty;

		if (!string.IsNullOrWhiteSpace(value))
		{
			result = value;

			// The verbatim strings match a literal backslash followed by a letter, not control
			// characters. The pair goes before its halves, or the text \r\n would become two line
			// breaks.
			if (result.Contains(@"\r\n"))
			{
				result = result.Replace(@"\r\n", Environment.NewLine);
			}
			if (result.Contains(@"\n"))
			{
				result = result.Replace(@"\n", Environment.NewLine);
			}
			if (result.Contains(@"\r"))
			{
				result = result.Replace(@"\r", Environment.NewLine);
			}
			// The combined references, in either order, go first for the same reason; the single
			// references then pick up anything left over.
			if (result.Contains("&#x0d;&#x0a;"))
			{
				result = result.Replace("&#x0d;&#x0a;", Environment.NewLine);
			}
			if (result.Contains("&#x0a;&#x0d;"))
			{
				result = result.Replace("&#x0a;&#x0d;", Environment.NewLine);
			}
			// Matching is case-sensitive, so an uppercase form such as &#x0A; is left unchanged.
			if (result.Contains("&#x0a;"))
			{
				result = result.Replace("&#x0a;", Environment.NewLine);
			}
			if (result.Contains("&#x0d;"))
			{
				result = result.Replace("&#x0d;", Environment.NewLine);
			}
			if (result.Contains("&#13;&#10;"))
			{
				result = result.Replace("&#13;&#10;", Environment.NewLine);
			}
			if (result.Contains("&#10;&#13;"))
			{
				result = result.Replace("&#10;&#13;", Environment.NewLine);
			}
			if (result.Contains("&#10;"))
			{
				result = result.Replace("&#10;", Environment.NewLine);
			}
			if (result.Contains("&#13;"))
			{
				result = result.Replace("&#13;", Environment.NewLine);
			}
			// Only these exact spellings are replaced; <br> or <br/> stay as they are.
			if (result.Contains("<br />"))
			{
				result = result.Replace("<br />", Environment.NewLine);
			}
			if (result.Contains("<LineBreak />"))
			{
				result = result.Replace("<LineBreak />", Environment.NewLine);
			}
		}

		return result;
	}
}
