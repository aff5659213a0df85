/*
 * Exposes a set of IMAP command types. As a HashSet, it holds each type at most once.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Imap
{
    internal interface ICommandTypesContainer
    {
        HashSet<ImapCommandTypes> CommandTypes { get; }
    }
}
