/*
 * Search columns as combinable bit flags, each carrying its column name as a description.
 */
using System;
using System.ComponentModel;


namespace OfficeSuite.Mail.Core.Enums
{
	/// <summary>
	/// Each member is a distinct power of two, so Subject | Name gives 1 + 8 = 9.
	/// </summary>
	[Flags]
	public enum SearchColumns
	{
		[Description("Subject")]
		Subject = 1,
		[Description("SenderCache")]
		SenderCache = 1 << 1,
		[Description("ToCache")]
		ToCache = 1 << 2,
		[Description("Name")]
		Name = 1 << 3,
		[Description("Address")]
		Address = 1 << 4
	}
}
