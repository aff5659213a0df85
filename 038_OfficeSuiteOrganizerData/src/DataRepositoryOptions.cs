using System;

namespace OfficeSuite.Organizer.Data;

[Flags]
public enum DataRepositoryOptions
{
	/// <summary>
	/// None and Default are both 0x1, so HasFlag(None) is false for a value of 0.
	/// </summary>
	None = 0x1,
	DisableCache = 0x2,
	AutoIncrementedPrimaryKey = 0x4,
	Default = 0x1
}
