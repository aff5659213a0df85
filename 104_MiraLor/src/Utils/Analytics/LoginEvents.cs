/*
 * Login and sign-in banderol event names, given as the strings that are sent.
 */
namespace MiraLor.Utils.Analytics
{
    public static class LoginEvents
    {
        // Login Events
        public const string login_dialog_displayed = "login_dialog_displayed";
        public const string login_success = "login_success";
        public const string login_failed = "login_failed";
        public const string mandatory_login_started = "mandatory_login_started";
        public const string mandatory_login_finished = "mandatory_login_finished";

        // Sign-In Banderol
        public const string SignInBanderolShown = "banderol_shown";
        /// <summary>
        /// Unlike the login names, the banderol values differ from their constant names;
        /// SignInBanderolShown sends banderol_shown.
        /// </summary>
        public const string SignInBanderolClicked = "banderol_clicked";
    }
}
