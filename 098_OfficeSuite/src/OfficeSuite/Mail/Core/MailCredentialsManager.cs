/*
 * Saves, reads and deletes mail credentials in a credentials store. Each call is keyed by a target
 * name built from the account GUID and the connection direction, so the incoming and outgoing
 * logins of one account are kept in separate entries.
 */
using OfficeSuite.Credentials;
using OfficeSuite.Mail.Common.Enums;
using System.Net;

namespace OfficeSuite.Mail.Core
{
	internal class MailCredentialsManager : IMailCredentialsManager
	{
		private readonly ICredentialsStore credentialsStore;

		public MailCredentialsManager(ICredentialsStore credentialsStore)
		{
			this.credentialsStore = credentialsStore;
		}

		public NetworkCredential GetCredentials(string accountGuid, MailConnectionDirection direction)
		{
			return this.credentialsStore.GetCredentials(this.GetTarget(accountGuid, direction));
		}

		public bool SaveCredentials(string accountGuid, MailConnectionDirection direction, string userName, string password)
		{
			return this.credentialsStore.SaveCredentials(
				userName, password,
				this.GetTarget(accountGuid, direction));
		}

		public bool DeleteCredentials(string accountGuid, MailConnectionDirection direction)
		{
			return this.credentialsStore.DeleteCredentials(this.GetTarget(accountGuid, direction));
		}

		/// <summary>
		/// The enum is formatted by name: account "abc" with Incoming gives
		/// "OfficeSuiteMail_abc_Incoming". Changing this format leaves entries saved under the old
		/// names unreachable.
		/// </summary>
		private string GetTarget(string accountGuid, MailConnectionDirection direction)
		{
			return $"OfficeSuiteMail_{accountGuid}_{direction}";
		}
	}
}
