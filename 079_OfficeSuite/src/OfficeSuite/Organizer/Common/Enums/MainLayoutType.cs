/*
 * Distinct bit values that bitwise operators can combine, although no member is zero.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
	public enum MainLayoutType
	{
		Mail = 1, 
		Calendar = 2, 
		Contacts = 4,
		Ribbon = 8
	}
}
