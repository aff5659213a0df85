/*
 * Mutable Min/Max integer pair; the constructor does not check Min against Max.
 */
namespace OfficeSuite.TagManager.WinBack
{
	public class DisplayRulePeriod
	{
		public DisplayRulePeriod(int min, int max)
		{
			Min = min;
			Max = max;
		}

		public int Min { get; set; }

		public int Max { get; set; }
	}
}
