/*
 * A disposable handle that can also be released explicitly through Unlock.
 */
using System;

namespace OfficeSuite.Mail.Core.Imap;

internal interface IUnlockable : IDisposable
{
    void Unlock();
}
