using System.Collections.Generic;
using GalreRex.Mail.Core;

namespace GalreRex.Mail.Wpf.Data
{
	/// <summary>
	/// A store for list preferences per folder per account.
	/// </summary>
	public class MailPreferencesStorageService : IMailPreferencesStorageService
	{
		private Dictionary<int, Dictionary<int, MailPreferences>> preferencesStore =
			new Dictionary<int, Dictionary<int, MailPreferences>>();

		/// <summary>
		/// The account access indexer.
		/// </summary>
		/// <param name="accountId">The account identifier.</param>
		/// <param name="folderId">The folder identifier.</param>
		public MailPreferences this[int accountId, int folderId]
		{
			// Never returns null. The first read for an account and folder pair adds a default
			// MailPreferences, and later reads return that same instance, so changes made to it
			// are kept.
			get
			{
				if (!preferencesStore.ContainsKey(accountId))
					preferencesStore.Add(accountId, new Dictionary<int, MailPreferences>());

				var folderPreferences = preferencesStore[accountId];

				if (!folderPreferences.ContainsKey(folderId))
					folderPreferences.Add(folderId, new MailPreferences());

				return folderPreferences[folderId];
			}
		}
	}
}
