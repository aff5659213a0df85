/*
 * Holds a mail host's settings as plain properties with no logic: paired incoming and outgoing
 * server addresses, ports and connection options, plus account type, excluded folders and
 * priority.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Common.DataTransfer
{
    public class MailHostData
    {
        public string MailHost { get; set; }
        public bool SupportsOAuth { get; set; }

        public string IncomingServerAddress { get; set; }
        public int IncomingServerPort { get; set; }
        public bool IncomingServerRequiresDomain { get; set; }
        public MailSecureSocketOptions IncomingSecureConnection { get; set; }

        public string OutgoingServerAddress { get; set; }
        public int OutgoingServerPort { get; set; }
        public bool OutgoingServerRequiresDomain { get; set; }
        public MailSecureSocketOptions OutgoingSecureConnection { get; set; }

        public MailAccountType AccountType { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public IEnumerable<string> ExcludeFolders { get; set; }

        /// <summary>
        /// The only property with a non-default initial value; the other bools start false.
        /// </summary>
        public bool SaveSent { get; set; } = true;
        public Organizer.Common.Enums.MailHostsDataPriority Priority { get; set; }
    }
}
