using System;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// An in-app event of the current device, posted to "devices/current/events". No caller in the
	/// suite names its fields yet, so it carries none.
	/// </summary>
	[Serializable]
	public class InAppEventReport
	{
	}
}
