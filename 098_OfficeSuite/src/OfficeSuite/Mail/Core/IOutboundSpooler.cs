using System;
using OfficeSuite.Mail.Core.Messages;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Combines the mail spooler, the generic spooler and async activation into one outgoing mail
    /// contract.
    /// </summary>
    public interface IOutboundSpooler : OfficeSuite.Mail.Core.Interfaces.IMailSpooler, OfficeSuite.Organizer.Core.Tasks.ISpooler, OfficeSuite.Organizer.Common.Interfaces.IAsyncActivatable
    {
        /// <summary>
        /// Occurs when a message is sent.
        /// </summary>
        event EventHandler<MessageSentEventArgs> MessageSent;
    }
}
