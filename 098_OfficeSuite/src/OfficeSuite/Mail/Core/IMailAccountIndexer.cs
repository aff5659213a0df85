using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Messages;

namespace OfficeSuite.Mail.Core;

/// <summary>
/// Indexes an account's messages for search; woken when messages arrive or change.
/// </summary>
public interface IMailAccountIndexer
{
    event EventHandler<MailMessageIdsIndexed>? MessageIdsIndexed;

    void Activate();

    Task ActivateAsync();

    void Deactivate();

    Task DeactivateAsync();

    void WakeUp();

    void WakeUp(IReadOnlyList<ulong> messageIds);
}
