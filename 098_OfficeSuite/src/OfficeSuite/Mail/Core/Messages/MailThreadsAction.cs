/*
 * Empty abstract event data base for thread events; it carries no state.
 */
using System;

namespace OfficeSuite.Mail.Core.Messages
{
    public abstract class MailThreadsAction : EventArgs
    { }
}
