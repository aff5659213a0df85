/*
 * Event data for a sent message: the base message id plus the Account it was sent from.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core.Messages
{
    public class AccountMessageSentEventArgs : MessageSentEventArgs
    {
        public AccountMessageSentEventArgs(Account account, ulong messageId) : base(messageId) => this.Account = account;

        public Account Account
        {
            get;
        }
    }
}
