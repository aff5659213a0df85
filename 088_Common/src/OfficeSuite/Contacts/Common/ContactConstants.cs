/*
 * Groups upper-case type tokens for contact e-mail, postal address and telephone entries into
 * three nested static classes of string constants. Because they are const, each value is copied
 * into code that references it at compile time, so a changed value takes effect only where that
 * code is rebuilt. HOME, WORK and OTHER appear in more than one group with identical text, so a
 * bare token does not show which group it came from.
 */
namespace OfficeSuite.Contacts.Common
{
	public static class ContactConstants
	{
		public static class EmailTypes
		{
			public const string Internet = "INTERNET";

			public const string Home = "HOME";

			public const string Work = "WORK";

			public const string School = "SCHOOL";

			public const string iCloud = "ICLOUD";

			public const string Other = "OTHER";

			public const string AmericaOnline = "AOL";

			public const string AppleLink = "APPLELINK";

			public const string ATTMail = "ATTMAIL";

			public const string CompuServeInformationServices = "CIS";

			public const string EWorld = "EWORLD";

			public const string IBMMail = "IBMMAIL";

			public const string MCIMail = "MCIMAIL";

			public const string PowerShare = "POWERSHARE";

			public const string Prodigy = "PRODIGY";

			public const string Telex = "TLX";

			public const string X400 = "X400";
		}

		public static class AddressTypes
		{
			public const string Postal = "POSTAL";

			public const string Domestic = "DOM";

			public const string Home = "HOME";

			public const string International = "INTL";

			public const string Parcel = "PARCEL";

			public const string Work = "WORK";

			public const string Other = "OTHER";
		}

		public static class TelephoneTypes
		{
			public const string Voice = "VOICE";

			public const string Work = "WORK";

			public const string Home = "HOME";

			public const string Mobile = "MOBILE";

			public const string Other = "OTHER";

			public const string Preferred = "PREF";

			public const string Fax = "FAX";

			public const string Message = "MSG";

			/// <summary>
			/// CELL is a separate token from MOBILE, so the two values never compare equal.
			/// </summary>
			public const string Cell = "CELL";

			public const string Pager = "PAGER";

			public const string Bbs = "BBS";

			public const string Modem = "MODEM";

			public const string Car = "CAR";

			public const string Isdn = "ISDN";

			public const string Video = "VIDEO";

			public const string Personal = "PCS";
		}
	}
}
