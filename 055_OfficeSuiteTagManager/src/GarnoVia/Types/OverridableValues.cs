/*
 * Keeps string values by key and parses them on read into int, uint, bool or string. A lookup
 * succeeds only when the key exists and the text parses; otherwise it returns false with the
 * type's default value.
 */
using System.Collections.Generic;

namespace OfficeSuite.TagManager.GarnoVia.Types;

internal class OverridableValues
{
	private readonly Dictionary<string, string> values;

	public OverridableValues()
	{
		values = new Dictionary<string, string>();
	}

	public void SetValue(string key, string value)
	{
		// Indexer assignment replaces an existing key instead of throwing, so the last write wins.
		values[key] = value;
	}

	public bool TryGetInt(string key, out int value)
	{
		// A present but unparsable value, such as "abc", returns false with 0, exactly like a
		// missing key.
		if (values.TryGetValue(key, out var storedValue) && int.TryParse(storedValue, out var result))
		{
			value = result;
			return true;
		}

		value = 0;
		return false;
	}

	public bool TryGetUInt(string key, out uint value)
	{
		// Negative text such as "-1" fails the uint parse and yields false.
		if (values.TryGetValue(key, out var storedValue) && uint.TryParse(storedValue, out var result))
		{
			value = result;
			return true;
		}

		value = 0u;
		return false;
	}

	public bool TryGetBool(string key, out bool value)
	{
		// bool.TryParse accepts "true" or "false" in any letter case.
		if (values.TryGetValue(key, out var storedValue) && bool.TryParse(storedValue, out var result))
		{
			value = result;
			return true;
		}

		value = false;
		return false;
	}

	public bool TryGetString(string key, out string value)
	{
		// No parsing is done here, so any stored value, including null, returns true.
		if (values.TryGetValue(key, out var storedValue))
		{
			value = storedValue;
			return true;
		}

		value = null;
		return false;
	}
}
