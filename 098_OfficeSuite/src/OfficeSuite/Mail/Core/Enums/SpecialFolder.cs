/*
 * Names the well-known mail folders. None is pinned to zero and the others count up from one in
 * declaration order, so reordering members changes their stored numbers.
 */
using System.Diagnostics.CodeAnalysis;

namespace OfficeSuite.Mail.Core.Enums
{
    public enum SpecialFolder
    {
        None = 0,
        Root,
        Inbox,
        Junk,
        Sent,
        Trash,
        Temp,
        Composition,
        Outbox,
        Drafts,
        Archive
    }
}
