/*
 * Carries the mail-specific values gathered while creating an account alongside the general
 * CreateAccountContext it wraps. These values are host data, address, incoming and outgoing
 * credentials, excluded certificates and display name. GetConfigurations asks the wrapped context
 * for its configurations with the base included. When includeSelf is true it appends this mail
 * context to the end of that same list, so the mail entry follows the base entries.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Storage
{
    public class CreateMailAccountContext : IAccountConfigurationContext
    {
        private CreateAccountContext baseAccountConfig;
        public CreateMailAccountContext(CreateAccountContext baseAccountConfiguration)
        {
            this.baseAccountConfig = baseAccountConfiguration;
        }
        public MailHostData MailHostData { get; set; }
        public string MailAddress { get; set; }
        public string IncomingUsername { get; set; }
        public string IncomingPassword { get; set; }
        public string OutgoingUsername { get; set; }
        public string OutgoingPassword { get; set; }
        public IList<string> ExcludedCertificatesPermanent { get; set; }
        public IList<string> ExcludedCertificatesSession { get; set; }
        public string DisplayName { get; set; }
        public AccountType AccountType => AccountType.Mail;
        public IList<IAccountConfigurationContext> GetConfigurations(bool includeSelf)
        {
            var result = baseAccountConfig.GetConfigurations(true);
            if (includeSelf)
            {
                result.Add(this);
            }
            return result;
        }
    }
}
