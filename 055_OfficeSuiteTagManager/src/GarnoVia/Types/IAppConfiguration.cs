/*
 * Typed lookups by key, each returning whether a value was found.
 */
namespace OfficeSuite.TagManager.GarnoVia.Types
{
	public interface IAppConfiguration
	{
		bool TryGetBoolean(string key, out bool result);

		bool TryGetString(string key, out string result);

		bool TryGetInt(string key, out int result);
	}
}
