using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Controls.Dialogs.Login.Bag
{
    /// <summary>
    /// The account-service user as the programs see it; one with no token is signed out.
    /// </summary>
    public class User : QuareFen.BrivoVia.IUser
    {
        public string Account { get; set; }

        public string Token { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string CurrentAlias { get; set; }

        public string ProfileImageUrl { get; set; }

        public LoginType LoginType { get; set; }

        /// <summary>
        /// Whether a purchase was tied to the account by the sign-in that made this user.
        /// </summary>
        public bool AssociationHappendOnCurrentLogin { get; set; }

        public bool IsLogged => !string.IsNullOrEmpty(Token);

        /// <summary>
        /// Whether the account is this user's.
        /// </summary>
        public bool IsSame(string account) => string.Equals(Account, account, System.StringComparison.OrdinalIgnoreCase);
    }
}
