/*
 * Declares a source supplying the yearly and monthly plans configuration.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
	public interface IYearlyAndMonthlyPlansConfigProvider
	{
		YearlyAndMonthlyPlansConfiguration GetYearlyAndMonthlyPlansConfig();
	}
}
