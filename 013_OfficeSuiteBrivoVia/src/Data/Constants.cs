/*
 * Shared constants: a file category key, a -1 unlimited-size sentinel, two provider names and an
 * internal default timeout.
 */
namespace OfficeSuite.BrivoVia.Data
{
	public class Constants
	{
		public const string FileCategory = "file-category";

		public const int UnlimitedFileSize = -1;

		//app specific
		public const string Basic5inApp = "default.TELREZO";
		public const string TrustpilotProvider = "trustpilot";
		public const string G2Provider = "g2";

		internal const int DefaultTimeout = 100000;
	}
}
