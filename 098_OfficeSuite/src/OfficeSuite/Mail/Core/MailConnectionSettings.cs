/*
 * Fixed connection options for one mail server direction: server settings, whether sent mail is
 * saved, OAuth support, folders to skip and whether authentication is needed.
 */
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Core
{
	public class MailConnectionSettings
	{
		public MailConnectionSettings(MailServerSettings serverSettings, bool saveSent,
			bool supportsOAuth, IEnumerable<string> excludeFolders, bool requiresAuthentication)
		{
			this.ServerSettings = serverSettings;
			this.SaveSent = saveSent;
			this.SupportsOAuth = supportsOAuth;
			this.ExcludeFolders = excludeFolders;
			this.RequiresAuthentication = requiresAuthentication;
		}

		public MailServerSettings ServerSettings { get; }

		/// <summary>
		/// The constructor always assigns SaveSent, so this initializer value is overwritten.
		/// </summary>
		public bool SaveSent { get; } = true;

		public bool SupportsOAuth { get; }

		public IEnumerable<string> ExcludeFolders { get; }

		public bool RequiresAuthentication { get; }

		/// <summary>
		/// The default uses default server settings, saves sent mail, has no OAuth, excludes no
		/// folders and requires authentication.
		/// </summary>
		public static MailConnectionSettings Default = new MailConnectionSettings(MailServerSettings.Default, true, false,
					Enumerable.Empty<string>(), true);
	}
}
