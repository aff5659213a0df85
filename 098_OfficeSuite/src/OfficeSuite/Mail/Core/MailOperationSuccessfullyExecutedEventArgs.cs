/*
 * Event arguments stamped with the local time of their creation.
 */
using System;

namespace OfficeSuite.Mail.Core
{
    public class MailOperationSuccessfullyExecutedEventArgs : EventArgs
    {
        /// <summary>
        /// Local clock, not UTC, read once when each instance is constructed.
        /// </summary>
        public DateTime TimeOfExecution { get; private set; } = DateTime.Now;
    }
}
