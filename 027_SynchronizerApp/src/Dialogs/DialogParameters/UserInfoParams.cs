/*
 * Immutable bundle of user account details, including a token, names, plan name, premium status
 * and a flag to prompt for more space, grouped into PreferencesDialogParameters.
 */
namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class UserInfoParams
    {
        /// <summary>
        /// All seven values are stored exactly as given; none is checked for null.
        /// </summary>
        public UserInfoParams(string account, string token, string userName, string alias, string planName, bool isPremium, bool promptMoreSpace)
        {
            Account = account;
            Token = token;
            UserName = userName;
            Alias = alias;
            PlanName = planName;
            IsPremium = isPremium;
            PromptMoreSpace = promptMoreSpace;
        }

        public string Account { get; }

        public string Token { get; }

        public string UserName { get; }

        public string Alias { get; }
        
        public string PlanName { get; }

        public bool IsPremium { get; }

        public bool PromptMoreSpace { get; }
    }
}
