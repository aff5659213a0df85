/*
 * Stands in for a mail account indexer that does nothing. Activation calls finish at once, wake-up
 * requests are dropped, and the indexed-ids event never fires.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Storage.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace OfficeSuite.Mail.Core.Indexing;

public class NullMailAccountIndexer : IMailAccountIndexer
{
    /// <summary>
    /// Handlers that are added are discarded, so subscribers are never called.
    /// </summary>
    public event EventHandler<MailMessageIdsIndexed>? MessageIdsIndexed
    {
        add { }
        remove { }
    }

    public void Activate()
    {
    }

    public Task ActivateAsync()
    {
        return Task.CompletedTask;
    }

    public void Deactivate()
    {
    }

    public Task DeactivateAsync()
    {
        return Task.CompletedTask;
    }

    public void WakeUp()
    {
    }

    public void WakeUp(IReadOnlyList<ulong> messageIds)
    {
    }
}
