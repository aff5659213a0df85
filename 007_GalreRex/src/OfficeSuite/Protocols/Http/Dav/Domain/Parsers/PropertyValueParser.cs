using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using OfficeSuite.Protocols.Http.Dav.Extensions;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

/// <summary>
/// Reads the value of one property element; a missing element gives null (or no flags).
/// </summary>
internal static class PropertyValueParser
{
	private const StringComparison Comparison = StringComparison.OrdinalIgnoreCase;

	public static string ParseString(XElement property) => property.GetValueOrNull();

	public static int? ParseInteger(XElement property) => int.TryParse(property?.Value, out var value) ? value : null;

	/// <summary>
	/// The first href inside the property, e.g. the address of a calendar-home-set.
	/// </summary>
	public static string ParseHref(XElement property) => property.LocalNameElement("href", Comparison).GetValueOrNull()?.Trim();

	/// <summary>
	/// Joins the names into flags, a dash-separated name matching the member of the same words:
	/// "schedule-inbox" is ScheduleInbox. Names the enum lacks are skipped.
	/// </summary>
	public static TEnum ParseFlags<TEnum>(IEnumerable<string> names) where TEnum : struct, Enum
	{
		var value = 0L;
		foreach (var name in names)
		{
			if (name != null && Enum.TryParse(name.Replace("-", string.Empty), true, out TEnum flag))
			{
				value |= Convert.ToInt64(flag);
			}
		}

		return (TEnum)Enum.ToObject(typeof(TEnum), value);
	}

	/// <summary>
	/// The local names of the property's child elements, e.g. collection and calendar of a
	/// resourcetype.
	/// </summary>
	public static IEnumerable<string> ChildNames(XElement property) =>
		property?.Elements().Select(e => e.Name.LocalName) ?? Enumerable.Empty<string>();

	/// <summary>
	/// Splits a status line such as "HTTP/1.1 404 Not Found" into 404 and "Not Found"; a missing or
	/// unreadable line gives 0.
	/// </summary>
	public static (int StatusCode, string Description) ParseStatus(XElement status)
	{
		var parts = (status.GetValueOrNull() ?? string.Empty).Trim().Split(new[] { ' ' }, 3);
		return parts.Length > 1 && int.TryParse(parts[1], out var code)
			? (code, parts.Length > 2 ? parts[2] : null)
			: (0, null);
	}
}
