/*
 * Holds incoming and outgoing connection settings together. Default passes the same
 * MailConnectionSettings.Default instance for both sides, so its two properties refer to one
 * object.
 */
namespace OfficeSuite.Mail.Core
{
	public class MailConnectionSettingsPair
	{
		public MailConnectionSettingsPair(MailConnectionSettings incomingSettings,
			MailConnectionSettings outgoingSettings)
		{
			this.IncomingSettings = incomingSettings;
			this.OutgoingSettings = outgoingSettings;
		}

		public MailConnectionSettings IncomingSettings { get; }

		public MailConnectionSettings OutgoingSettings { get; }

		public static MailConnectionSettingsPair Default = new MailConnectionSettingsPair(MailConnectionSettings.Default, MailConnectionSettings.Default);
	}
}
