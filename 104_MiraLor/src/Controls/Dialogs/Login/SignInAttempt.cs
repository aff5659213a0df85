using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Controls.Dialogs.Login
{
    /// <summary>
    /// One sign-in to hand to the login data handler: the account service's answer, how the user
    /// signed in, whether it came from single sign-on and who started it.
    /// </summary>
    public class SignInAttempt
    {
        public SignInAttempt(LoginData loginData, LoginKind loginKind, bool isSingleSign, string clickedBy)
        {
            LoginData = loginData;
            LoginKind = loginKind;
            IsSingleSign = isSingleSign;
            ClickedBy = clickedBy;
        }

        public LoginData LoginData { get; }

        public LoginKind LoginKind { get; }

        public bool IsSingleSign { get; }

        public string ClickedBy { get; }
    }
}
