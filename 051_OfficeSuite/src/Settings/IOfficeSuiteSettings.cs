#pragma warning disable CS1591
#pragma warning disable XDT001

using QuareFen.LocalStorage;

namespace OfficeSuite.Settings
{
	public partial interface IOfficeSuiteSettings
	{
	}
}
#pragma warning restore CS1591
#pragma warning restore XDT001
