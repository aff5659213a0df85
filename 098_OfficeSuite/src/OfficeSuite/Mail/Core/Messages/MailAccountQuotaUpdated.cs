/*
 * Event data that pairs an Account with its updated Quota. Both are set once in the constructor
 * and are read-only after that.
 */
using OfficeSuite.Organizer.Common.Data;
using System;

namespace OfficeSuite.Mail.Core.Messages
{
    public class MailAccountQuotaUpdated : EventArgs
    {
        public MailAccountQuotaUpdated(Account account, Quota quota)
        {
            this.Account = account;
            this.Quota = quota;
        }

        public Account Account
        {
            get;
        }

        public Quota Quota
        {
            get;
        }
    }
}
