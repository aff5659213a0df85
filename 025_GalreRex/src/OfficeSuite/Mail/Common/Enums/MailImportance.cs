/*
 * Three mail importance levels with ascending values, so numeric comparison orders them.
 */
#region Using Directives


#endregion

namespace OfficeSuite.Mail.Common.Enums
{
	public enum MailImportance
	{
		Low = 0,
		Normal = 1,
		High = 2
	}
}
