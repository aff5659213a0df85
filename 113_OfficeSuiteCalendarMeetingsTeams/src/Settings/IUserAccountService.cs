using OfficeSuite.Calendar.Meetings.Teams.Settings;
using OfficeSuite.Organizer.Configuration;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Represents a service for dealing with Teams and SfB user accounts
    /// </summary>
    internal interface IUserAccountService
    {
        /// <returns>Returns all users with a valid account</returns>
        IList<IUserAccountData> GetAllValidUsers();
        /// <summary>
        /// Follows the Try pattern, so the return value reports whether a primary user was found
        /// and primaryUser is only meaningful when it is true.
        /// </summary>
        bool TryGetPrimaryUser(out IUserAccountData primaryUser);
        IUserAccountData GetTeamsUser(string userOid);
        /// <summary>
        /// Callers should check the returned flag before reading user.
        /// </summary>
        bool TryGetUser(string oid, out IUserAccountData user);
        bool IsValidUser(string oid);
        bool HaveUsersSignedInToTeamsApp();
        bool HasMultipleAccounts();
        /// <summary>
        /// Intended only for tests, letting them insert a user without loading real accounts.
        /// </summary>
        void AddUserToMapForTesting(IUserAccountData testUser);
        void LoadAllUsers();
    }
}
