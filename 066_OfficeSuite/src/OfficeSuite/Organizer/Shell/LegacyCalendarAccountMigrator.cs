/*
 * Moves data out of older account layouts into the current one. A mail-only account is
 * reconfigured in place to also carry a local calendar account. The legacy local calendar
 * account's event datasets are grouped by owner email and routed to a matching local calendar
 * account. Each source folder is recreated there by name before its events are copied in.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Mail.Core;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Entities;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Shell
{
	internal class LegacyCalendarAccountMigrator : ILegacyCalendarAccountMigrator
	{
		private readonly IGlobalSettings globalSettings;
		private readonly ILogger logger;

		public LegacyCalendarAccountMigrator(IGlobalSettings globalSettings, ILogger logger)
		{
			this.globalSettings = globalSettings;
			this.logger = logger;
		}
		
		/// <summary>
		/// Returns the target's folder with the legacy folder's name, creating it under the
		/// target's root folder with the root's color when absent. Returns null if there is neither
		/// a match nor a root folder, and the caller then skips that folder.
		/// </summary>
		private Folder EnsureMigratedAccountHasLegacyAccountFolder(ICalendarAccount migratedLocalAccount, Folder legacyLocalAccountFolder)
		{
			logger.Log(LogType.Verbose, $"Searching for folder with name {legacyLocalAccountFolder.Name} in local calendar account {migratedLocalAccount.Name}");
			var migratedLocalAccountFolder = migratedLocalAccount.Folders.GetFolderByName(legacyLocalAccountFolder.Name);

			if (migratedLocalAccountFolder == null)
			{
				var rootFolder = migratedLocalAccount.Folders.GetRootFolderWithMetadata();
				if (rootFolder != null)
				{
					logger.Log(LogType.Verbose, $"No folder found with that name. Creatign folder {legacyLocalAccountFolder.Name} in local calendar account {migratedLocalAccount.Name}");
					migratedLocalAccountFolder = migratedLocalAccount.Folders.CreateNewFolder(legacyLocalAccountFolder.Name, (ulong)rootFolder.Id, rootFolder.Color);
				}
			}

			return migratedLocalAccountFolder;
		}

		/// <summary>
		/// Rewrites every event in place to clear its owner email and point at the target folder's
		/// Id, before CopyEvents receives these same datasets.
		/// </summary>
		private void PrepareDatasetsForImport(IEnumerable<EventDataset> datasets, Folder folder)
		{
			foreach (var dataset in datasets)
			{
				foreach (var e in dataset)
				{
					e.AccountEmailAddress = null;
					e.FolderId = folder.Id;
				}
			}
		}

		/// <summary>
		/// Prefers the first candidate whose mail address equals the email, else falls back to the
		/// first candidate at all, so null comes back only for an empty list. A null email also
		/// matches candidates without a mail account, since the null-conditional yields null for
		/// them.
		/// </summary>
		private ICalendarAccount GetLocalCalendarAccountByEmailOrDefault(IEnumerable<IOrganizerAccount> localAccounts, string email)
		{
			logger.Log(LogType.Verbose, $"Searching for an account that matches email {email}");

			var calendarAccount = localAccounts
				.Where(oa => oa.GetAccount<IMailAccount>()?.MailAddress == email)
				.Select(oa => oa.GetAccount<ICalendarAccount>()).FirstOrDefault();

			if (calendarAccount == null)
			{
				logger.Log(LogType.Verbose, $"No match was found for email {email}");
				calendarAccount = localAccounts.Select(oa => oa.GetAccount<ICalendarAccount>()).FirstOrDefault();
				logger.Log(LogType.Verbose, $"Using account {calendarAccount?.Name} instead");
			}

			return calendarAccount;
		}

		private bool TryMigrateAccount(IEnumerable<IOrganizerAccount> localAccounts, ICalendarAccount legacyLocalAccount, string email,
			IEnumerable<EventDataset> accountDatasets)
		{
			bool success = false;
			var migratedLocalAccount = GetLocalCalendarAccountByEmailOrDefault(localAccounts, email);
			if (migratedLocalAccount != null)
			{
				logger.Log(LogType.Verbose, $"Migrating legacy local account datasets for account {email} into account {migratedLocalAccount.Name}");

				// Grouping by source folder resolves or creates each target folder once. Groups
				// whose folder is gone from the legacy account, or that get no target folder, are
				// skipped; success means at least one group was copied.
				foreach (var datasets in accountDatasets.GroupBy(e => e.FolderId))
				{
					var legacyLocalAccountFolder = legacyLocalAccount.Folders.GetFolder((ulong)datasets.Key);
					if (legacyLocalAccountFolder != null)
					{
						var migratedLocalAccountFolder = EnsureMigratedAccountHasLegacyAccountFolder(migratedLocalAccount, legacyLocalAccountFolder);
						if (migratedLocalAccountFolder == null)
						{
							continue;
						}
						PrepareDatasetsForImport(datasets, migratedLocalAccountFolder);
						migratedLocalAccount.Events.CopyEvents(datasets, migratedLocalAccountFolder, false);
						success = true;
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Only Email-type accounts that expose a mail account are reconfigured, with the mail
		/// address as both name and display name of the new local calendar account; any other
		/// account returns false untouched.
		/// </summary>
		public bool TryMigrateLegacyMailAccount(IOrganizerAccount organizerAccount)
		{
			bool migrated = false;
			if (organizerAccount.AccountType == AccountType.Email)
			{
				var mailAccount = organizerAccount.GetAccount<IMailAccount>();
				if (mailAccount != null)
				{
					logger.Log(LogType.Verbose, $"Account {mailAccount.MailAddress} is Mail-only account and needs migration");
					var context = new CreateCalendarAccountContext(new OfficeSuite.Organizer.Core.CreateAccountContext())
					{
						Name = mailAccount.MailAddress,
						DisplayName = mailAccount.MailAddress,
						CalendarAccountType = CalendarAccountType.Local,
						CalendarServersSupportsFolderCreation = true
					};

					organizerAccount.Configure(context);

					migrated = true;
					logger.Log(LogType.Verbose, $"Account {mailAccount.MailAddress} reconfigured to be Mail and local Calendar account");
				}
			}

			return migrated;
		}

		public bool TryMigrateLegacyCalendarAccount(IEnumerable<IOrganizerAccount> accounts, out ICalendarAccount legacyLocalAccount)
		{
			bool migrated = false;

			// The legacy account is the Local-type organizer account whose Guid equals the
			// configured local account Guid; without it nothing happens and false is returned.
			legacyLocalAccount = accounts
				.FirstOrDefault(oa => oa.Account.Guid == globalSettings.LocalAccountGuid && oa.AccountType == AccountType.Local)
				?.GetAccount<ICalendarAccount>();

			if (legacyLocalAccount != null)
			{
				logger.Log(LogType.Verbose, "Found legacy local account for migration");

				// Targets are every other account with a Local calendar, so the legacy account
				// never receives its own data.
				var newCalendarAccounts = accounts
					.Where(oa =>
						oa.GetAccount<ICalendarAccount>()?.CalendarAccountType == CalendarAccountType.Local &&
						oa.Account.Guid != globalSettings.LocalAccountGuid
					)
					.ToList();

				// A dataset is attributed to its first event's email, so an empty dataset falls in
				// the null-email group. Per-account results are ignored: once the legacy account
				// is found, true is returned even if nothing was copied.
				foreach (var accountDatasets in legacyLocalAccount.Events.GetEventDatasets().GroupBy(d => d.FirstOrDefault()?.AccountEmailAddress))
				{
					TryMigrateAccount(newCalendarAccounts, legacyLocalAccount, accountDatasets.Key, accountDatasets.ToList());
				}

				migrated = true;
			}

			return migrated;
		}
	}
}
