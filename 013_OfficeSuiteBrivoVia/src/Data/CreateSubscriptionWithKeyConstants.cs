/*
 * Static holder for a single string value, "accounts-merged".
 */
namespace OfficeSuite.BrivoVia.Data
{
	public static class CreateSubscriptionWithKeyConstants
	{
		public static string AccountsMerged = "accounts-merged";
	}
}
