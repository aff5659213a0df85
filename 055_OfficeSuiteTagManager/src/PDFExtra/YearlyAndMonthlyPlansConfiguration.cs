/*
 * Data-contract settings deciding whether yearly and monthly plans show, with an A/B test group
 * and a Default fallback.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
	[DataContract(Name = "YearlyAndMonthlyPlansConfiguration", Namespace = "http://quarefen.com")]
	public class YearlyAndMonthlyPlansConfiguration
	{
		/// <summary>
		/// Returns a new instance each call, with plans shown and an empty group.
		/// </summary>
		public static YearlyAndMonthlyPlansConfiguration Default
		{
			get
			{
				return new YearlyAndMonthlyPlansConfiguration
				{
					ShowYearlyAndMonthlyPlans = true,
					ABTestGroup = string.Empty
				};
			}
		}

		[DataMember(Name = "ShowYearlyAndMonthlyPlans")]
		public bool ShowYearlyAndMonthlyPlans { get; set; }

		[DataMember(Name = "ABTestGroup")]
		public string ABTestGroup { get; set; }
	}
}
