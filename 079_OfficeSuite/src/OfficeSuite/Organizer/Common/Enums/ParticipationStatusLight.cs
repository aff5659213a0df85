/*
 * Uses the same names, numbers and Description tokens as ParticipationStatus for the values 0 to
 * 9, and adds Organizer at 10, so a numeric cast between the two enums keeps the meaning for 0 to
 * 9.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
	public enum ParticipationStatusLight
	{
		[System.ComponentModel.Description("")]
		None = 0, // undefined

		[System.ComponentModel.Description("CONFIRMED")]
		Confirmed = 1,

		[System.ComponentModel.Description("CANCELLED")]
		Cancelled = 2,

		[System.ComponentModel.Description("NEEDS-ACTION")]
		NeedsAction = 3,

		[System.ComponentModel.Description("ACCEPTED")]
		Accepted = 4,

		[System.ComponentModel.Description("DECLINED")]
		Declined = 5,

		[System.ComponentModel.Description("TENTATIVE")]
		Tentative = 6,

		[System.ComponentModel.Description("DELEGATED")]
		Delegated = 7,

		[System.ComponentModel.Description("COMPLETED")]
		Completed = 8,

		[System.ComponentModel.Description("IN-PROCESS")]
		InProcess = 9,

		/// <summary>
		/// Organizer has no Description attribute, and casting 10 to ParticipationStatus names no
		/// member.
		/// </summary>
		Organizer = 10
	}
}
