/*
 * Three-value customer filter; All is first, so default(CustomerType) equals All.
 */
namespace OfficeSuite.TagManager.RateUs
{
	public enum CustomerType
	{
		All,
		Premium,
		Free
	}
}
