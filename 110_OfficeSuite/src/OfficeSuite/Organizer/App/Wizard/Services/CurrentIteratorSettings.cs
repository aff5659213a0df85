/*
 * Holds candidate mail server settings in separate IMAP, POP3 and SMTP lists, and merges two such
 * holders so that candidates can be accumulated over several iteration steps.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    public class CurrentIteratorSettings
    {
        public IReadOnlyList<MailConnectionSettings> ImapSettings { get; }
        public IReadOnlyList<MailConnectionSettings> Pop3Settings { get; }
        public IReadOnlyList<MailConnectionSettings> SmtpSettings { get; }

        public CurrentIteratorSettings(
            IReadOnlyList<MailConnectionSettings> imapSettings,
            IReadOnlyList<MailConnectionSettings> popSettings,
            IReadOnlyList<MailConnectionSettings> smtpSettings)
        {
            ImapSettings = imapSettings;
            Pop3Settings = popSettings;
            SmtpSettings = smtpSettings;
        }

        /// <summary>
        /// Starts with three empty lists, which gives an accumulator that Union can extend.
        /// </summary>
        public CurrentIteratorSettings()
            : this(new List<MailConnectionSettings>(),
                  new List<MailConnectionSettings>(),
                  new List<MailConnectionSettings>())
        {
        }

        /// <summary>
        /// Returns a new instance that lists left's entries first, then those of right's entries
        /// that are not already present by the element type's equality. Only right's entries are
        /// filtered by server type. For example, left IMAP [A] and right IMAP [A, B], where B has
        /// server type SMTP, yields [A].
        /// </summary>
        public static CurrentIteratorSettings Union(CurrentIteratorSettings left, CurrentIteratorSettings right)
        {
            return new CurrentIteratorSettings(
                imapSettings: left.ImapSettings
                    .Union(right.ImapSettings.Where(x => x.ServerSettings.ServerType == ServerType.IMAP))
                    .ToList(),
                popSettings: left.Pop3Settings
                    .Union(right.Pop3Settings.Where(x => x.ServerSettings.ServerType == ServerType.POP3))
                    .ToList(),
                smtpSettings: left.SmtpSettings
                    .Union(right.SmtpSettings.Where(x => x.ServerSettings.ServerType == ServerType.SMTP))
                    .ToList());
        }
    }
}
