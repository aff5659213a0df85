/*
 * Event data that carries the ids of indexed mail messages in a settable sequence.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Messages
{
    public class MailMessageIdsIndexed : EventArgs
    {
        public IEnumerable<ulong> MessageIds
        {
            get;
            set;
        }
    }
}
