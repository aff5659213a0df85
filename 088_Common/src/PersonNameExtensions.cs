/*
 * Builds a display name by appending each non-empty part of an IPersonName in prefix, first,
 * middle, last, suffix order, each followed by one space.
 */
using OfficeSuite.Contacts.Common;
using System;

public static class PersonNameExtensions
{
	public static string GenerateDisplayName(this IPersonName personName)
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();

		if (!string.IsNullOrEmpty(personName.Prefix))
		{
			result.Append(personName.Prefix);
			result.Append(' ');
		}

		if (!string.IsNullOrEmpty(personName.FirstName))
		{
			result.Append(personName.FirstName);
			result.Append(' ');
		}

		if (!string.IsNullOrEmpty(personName.MiddleName))
		{
			result.Append(personName.MiddleName);
			result.Append(' ');
		}

		if (!string.IsNullOrEmpty(personName.LastName))
		{
			result.Append(personName.LastName);
			result.Append(' ');
		}

		if (!string.IsNullOrEmpty(personName.Suffix))
		{
			result.Append(personName.Suffix);
			result.Append(' ');
		}

		// Trims the trailing separator: Dr, Ann and Lee with the other parts empty give Dr Ann
		// Lee; all parts empty give an empty string.
		return result.ToString().TrimEnd(' ');
	}
}
