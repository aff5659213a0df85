/*
 * Keeps an in-memory registry of Teams user accounts keyed by object id, filled by LoadAllUsers
 * from the per-user entries of the app's settings containers. LoadAllUsers must run before lookups
 * can find registered users. GetTeamsUser never fails on an unknown id: it caches an account built
 * from the primary settings in a second map and returns that. The primary user is the registered
 * entry for the app settings' TeamsUserOID, or else a fresh account built from those settings. Id
 * validation only restricts ids under the Emblem Teams flavor.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using QuareFen.Core.Contracts.Interfaces;

using OfficeSuite.Calendar.Meetings.Teams.Discovery;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
	internal class UserAccountService : IUserAccountService
	{
		private readonly IAppSettings appSettings;
		private readonly IAppSettingsFactory appSettingsFactory;
		private readonly ILogger logger;
		private readonly ITeamsState teamsState;

		/// <summary>
		/// Registered users, keyed by the TeamsUserOID of each user's own settings instance; the
		/// sign-in, count, listing and TryGetUser checks read only this map.
		/// </summary>
		private readonly ConcurrentDictionary<string, IUserAccountData> teamsUserMap = new();
		/// <summary>
		/// Fallback accounts for ids missing from the registered map, each built from the primary
		/// appSettings and cached so that repeated lookups return the same object.
		/// </summary>
		private readonly ConcurrentDictionary<string, IUserAccountData> delegateUsersMap = new();

		public UserAccountService(IAppSettings appSettings, IAppSettingsFactory appSettingsFactory,
			ILogger logger, ITeamsState teamsState)
		{
			this.appSettings = appSettings;
			this.appSettingsFactory = appSettingsFactory;
			this.logger = logger;
			this.teamsState = teamsState;
		}

		public IList<IUserAccountData> GetAllValidUsers()
		{
			this.logger.LogDebug("UserAccountService.GetAllValidUsers: Entry");
			IList<IUserAccountData> userAccountDatas = new List<IUserAccountData>();

			foreach (var key in this.teamsUserMap.Keys) userAccountDatas.Add(this.teamsUserMap[key]);

			// Returns a new list sorted by Name, so callers can't change the map through it.
			return userAccountDatas.OrderBy(user => user.Name).ToList();
		}

		public bool HaveUsersSignedInToTeamsApp() =>
			this.teamsUserMap != null && !this.teamsUserMap.IsEmpty;

		public IUserAccountData GetTeamsUser(string userOid)
		{
			this.logger.LogDebug("UserAccountService.GetTeamsUser: Entry");

			if (!this.teamsUserMap.ContainsKey(userOid))
			{
				if (this.delegateUsersMap.ContainsKey(userOid)) return this.delegateUsersMap[userOid];

				if (!this.delegateUsersMap.ContainsKey(userOid))
				{
					logger.LogWarn(
						$"UserAccountService.GetTeamsUser: User {userOid} is either delegate or not logged into teams. Using Primary user settings");
					// If TryAdd fails, the error is logged but the map is still indexed next, so
					// whatever entry is stored under that id is returned.
					if (!this.delegateUsersMap.TryAdd(userOid, TeamsUserAccountData.Create(appSettings, false)))
						logger.LogError($"UserAccountService.GetTeamsUser: There was an error while adding user {userOid}");
				}

				return this.delegateUsersMap[userOid];
			}

			this.logger.LogDebug("UserAccountService.GetTeamsUser: Exit");
			return teamsUserMap[userOid];
		}

		public bool TryGetUser(string oid, out IUserAccountData user)
		{
			this.logger.LogDebug("UserAccountService.TryGetUser: Entry");
			user = null;

			// A blank oid returns false before ContainsKey, which would throw on a null key.
			if (this.teamsUserMap == null || this.teamsUserMap.Count == 0 || string.IsNullOrWhiteSpace(oid) ||
				!this.teamsUserMap.ContainsKey(oid))
				return false;

			user = this.teamsUserMap[oid];
			return true;
		}

		public void LoadAllUsers()
		{
			foreach (var container in this.appSettings.SettingsContainers)
			{
				var userSettingsDictionary = container.UserSettings;

				if (userSettingsDictionary == null)
				{
					this.logger.LogWarn("UserAccountService.LoadAllUsers: No settings available in TMASettingsJsonContainer");
				}
				else
				{
					foreach (var kvp in userSettingsDictionary)
					{
						if (kvp.Value is not null)
						{
							var setting = kvp.Value;
							if (null != setting)
								if (setting.TryGetValue(Setting.TeamsUserOID, out var id) &
									setting.TryGetValue(Setting.TeamsUserUpn, out _))
								{
									string userIdForLogging = id.Value.ToString();
									// An empty OID resolves to the "default" settings instance,
									// except under the Emblem flavor, where the empty string is
									// passed on.
									if (string.IsNullOrEmpty(userIdForLogging) && this.teamsState.TeamsFlavor != TeamsFlavor.Emblem)
										userIdForLogging = "default";

									// The duplicate check uses the raw id, but the entry is stored
									// under the TeamsUserOID of the instance the factory returns.
									if (!this.teamsUserMap.ContainsKey(id.Value.ToString()))
									{
										var userSpecificSettings =
											this.appSettingsFactory.CreateOrGetSettingsInstanceForUser(userIdForLogging);
										this.logger.LogDebug(
											$"UserAccountService.LoadAllUsers: Adding user with oid: {userSpecificSettings.TeamsUserOID}");
										if (!this.teamsUserMap.TryAdd(userSpecificSettings.TeamsUserOID,
												TeamsUserAccountData.Create(userSpecificSettings, false)))
											this.logger.LogError(
												$"UserAccountService.LoadAllUsers: There was an error while adding user {userSpecificSettings.TeamsUserOID}");
									}
									else
									{
										this.logger.LogWarn(
											"UserAccountService.LoadAllUsers: Attempting to add user which already exists");
									}
								}
						}
					}
				}
			}
		}

		public bool TryGetPrimaryUser(out IUserAccountData primaryUser)
		{
			this.logger.LogDebug("UserAccountService.TryGetPrimaryUser: Entry");

			primaryUser = null;

			if (!this.HaveUsersSignedInToTeamsApp())
			{
				this.logger.LogInfo("UserAccountService.TryGetPrimaryUser: No users signed into Teams app");
				return false;
			}

			if (!string.IsNullOrWhiteSpace(this.appSettings.TeamsUserOID) &&
				this.teamsUserMap.ContainsKey(this.appSettings.TeamsUserOID))
			{
				this.logger.LogDebug("UserAccountService.TryGetPrimaryUser: Found primary user in internal map");
				primaryUser = this.teamsUserMap[this.appSettings.TeamsUserOID];
			}
			else
			{
				// When the primary OID is blank or unmapped but other users are registered, a new
				// account is built with the true flag. The method therefore returns true whenever
				// any user is registered.
				primaryUser = TeamsUserAccountData.Create(this.appSettings, true);
			}

			var result = true;

			this.logger.LogDebug("UserAccountService.TryGetPrimaryUser: Exit");
			return result;
		}

		public bool IsValidUser(string oid)
		{
			// Non-Emblem flavors accept every oid, including null.
			if (this.teamsState.TeamsFlavor != TeamsFlavor.Emblem) return true;

			var isValid = this.GetAllValidUsers().Any(user => user.Id == oid);
			this.logger.LogInfo($"{nameof(UserAccountService)}.{nameof(this.IsValidUser)}: Is {oid} a valid user ? {isValid}");
			return isValid;
		}

		public bool HasMultipleAccounts()
		{
			logger.LogDebug("UserAccountService.HasMultipleAccounts: Entry");
			return this.teamsUserMap.Count > 1;
		}

		public void AddUserToMapForTesting(IUserAccountData testUser)
		{
			// A duplicate Id is silently ignored and keeps the existing entry.
			this.teamsUserMap.TryAdd(testUser.Id, testUser);
		}
	}
}
