/*
 * Plain data holder that pairs an email address with its credentials and a display name.
 */
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Mail.Wpf.Models
{
    public class EmailPersonalData
    {
        public string EmailAddress { get; set; }

        public MailCredentialsPair Credentials { get; set; }
        
        public string DisplayName { get; set; }
    }
}
