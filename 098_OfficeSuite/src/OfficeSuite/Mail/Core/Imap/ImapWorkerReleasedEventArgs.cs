/*
 * EventArgs subclass carrying one IImapSpoolWorker, set through a public property.
 */
using System;

namespace OfficeSuite.Mail.Core.Imap
{
    internal class ImapWorkerReleasedEventArgs : EventArgs
    {
        public IImapSpoolWorker Worker { get; set; }
    }
}
