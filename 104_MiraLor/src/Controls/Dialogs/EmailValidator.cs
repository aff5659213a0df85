using OfficeSuite.Organizer.Core.Utils;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Tells whether a typed text has the form of one e-mail address, before it goes to the account
    /// service.
    /// </summary>
    public class EmailValidator
    {
        public bool IsValid(string email) => MailValidation.IsValidEmailAddress(email);
    }
}
