/*
 * Thirteen options from value lists and sign checks to date periods; None is zero, hence the
 * default.
 */
namespace Spreadsheet.ViewModels.SideBars
{
	public enum DVAddType { None, ValueList, SpecificValue, NonNegative, NonZero, BeforeDate, LastMonth, ThisMonth, LastYear, ThisYear, Today, Other, List}
}
