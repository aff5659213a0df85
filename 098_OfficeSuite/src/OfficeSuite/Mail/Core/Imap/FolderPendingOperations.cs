/*
 * Bit flags for pending folder work. Each member is a distinct power of two, so values combine;
 * for example, Messages | Flags is 1 + 4 = 5.
 */
using System;

namespace OfficeSuite.Mail.Core.Imap;

[Flags]
public enum FolderPendingOperations
{
    None = 0,
    Messages = 1 << 0,
    Expunge = 1 << 1,
    Flags = 1 << 2
}
