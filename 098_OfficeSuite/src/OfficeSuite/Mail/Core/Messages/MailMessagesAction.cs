/*
 * Abstract event data base that holds a settable sequence of light message summaries for the
 * message events derived from it.
 */
using OfficeSuite.Mail.Storage.Entities;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Messages
{
    public abstract class MailMessagesAction : EventArgs
    {
        public IEnumerable<IMailMessageSummaryLight> Messages
        {
            get;
            set;
        }
    }
}
