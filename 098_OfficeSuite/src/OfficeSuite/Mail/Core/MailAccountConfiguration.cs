/*
 * Carries one mail account's settings: connection settings, separate incoming and outgoing
 * credentials and authentication switches, excluded certificates, display name and signature ids.
 */
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Mail.Common.Enums;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core
{
    public class MailAccountConfiguration : IAccountConfiguration
    {
        public AccountType AccountType
        {
			// Always Mail; the finer account kind is held in MailAccountType.
			get { return AccountType.Mail; }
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

        /// <summary>
        /// Permanent and session-scoped lists of excluded certificates are stored here only; this
        /// class applies neither.
        /// </summary>
        public IList<string> ExcludedCertificatesPermanent { get; set; }

        public IList<string> ExcludedCertificatesSession { get; set; }

        public string DisplayName { get; set; }

        public ulong NewMailSignatureId { get; set; }

        public ulong ReplySignatureId { get; set; }

        public ulong ForwardSignatureId { get; set; }

        public bool NoCredentials { get; set; }
    }
}
