/*
 * Event data carrying the new state of a mail operation.
 */
using System;

namespace OfficeSuite.Mail.Core
{
    public class MailOperationStateChangedEventArgs : EventArgs
    {
        public MailOperationState State { get; set; }
    }
}
