using OfficeSuite.Organizer.Core.Utils;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// The sign-in steps' check of a typed address before it goes to the account service.
    /// </summary>
    public static class EmailAddress
    {
        /// <summary>
        /// True when the text has the form of one e-mail address; null or empty is not.
        /// </summary>
        public static bool IsWellFormed(string email) => MailValidation.IsValidEmailAddress(email);
    }
}
