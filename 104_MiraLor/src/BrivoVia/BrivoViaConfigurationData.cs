/*
 * Holds the premium-expired flag and cached data moved to and from settings.
 */
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.BrivoVia;

internal class BrivoViaConfigurationData
{
	public bool IsPremiumExpired { get; set; }

	public BrivoViaCachedData2 Data { get; set; }
}
