using System;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core.EventArguments
{
    /// <summary>
    /// The flags of one message of an account changed: its server flags, the bits changed locally and not yet
    /// pushed, and the client's own flags.
    /// </summary>
    public class AccountMessageFlagsChangedEventArgs : EventArgs
    {
        public AccountMessageFlagsChangedEventArgs(Account account, int messageId, MailMessageFlags flags, int modifiedFlagsBits, ClientFlags clientFlags)
        {
            Account = account;
            MessageId = messageId;
            Flags = flags;
            ModifiedFlagsBits = modifiedFlagsBits;
            ClientFlags = clientFlags;
        }

        public Account Account { get; }

        public int MessageId { get; }

        public MailMessageFlags Flags { get; }

        public int ModifiedFlagsBits { get; }

        public ClientFlags ClientFlags { get; }
    }
}
