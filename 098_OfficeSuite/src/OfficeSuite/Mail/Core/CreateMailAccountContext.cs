/*
 * Holds the mail-specific values gathered while a new mail account is created, such as connection
 * settings, credentials, certificate exclusions and signature ids. It chains onto the general
 * account creation context, so a caller can collect every configuration context in order, with the
 * mail context last.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core
{
    public class CreateMailAccountContext : IAccountConfigurationContext
    {
        /// <summary>
        /// General account context whose configurations come before this one in GetConfigurations.
        /// </summary>
        private CreateAccountContext baseAccountConfig;

        public CreateMailAccountContext(CreateAccountContext baseAccountConfiguration)
        {
            baseAccountConfig = baseAccountConfiguration;
        }

        public MailConnectionSettingsPair MailSettings { get; set; }
        public MailAccountType MailAccountType { get; set; }
        public string MailAddress { get; set; }
        public string IncomingUsername { get; set; }
        public string IncomingPassword { get; set; }
        public bool IncomingRequiresAuthentication { get; set; }
        public string OutgoingUsername { get; set; }
        public string OutgoingPassword { get; set; }
        public bool OutgoingRequiresAuthentication { get; set; }
        public IList<string> ExcludedCertificatesPermanent { get; set; }
        public IList<string> ExcludedCertificatesSession { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Always Mail for this context.
        /// </summary>
        public AccountType AccountType => AccountType.Mail;
        public ulong NewMailSignatureId { get; set; }
        public ulong ReplySignatureId { get; set; }
        public ulong ForwardSignatureId { get; set; }

        /// <summary>
        /// Always asks the base for its list with the base itself included, then appends this
        /// context at the end only when includeSelf is true. For example, if the base yields
        /// [base], the result is [base, mail], or just [base] when includeSelf is false. The list
        /// returned is the base's own list with this context added.
        /// </summary>
        public IList<IAccountConfigurationContext> GetConfigurations(bool includeSelf)
        {
            var resultList = baseAccountConfig.GetConfigurations(true);

            if (includeSelf)
                resultList.Add(this);

            return resultList;
        }
    }
}
