/*
 * Creates a message loader from an optional source message id and a source account.
 */
using GalreRex.Mail.Core;
using GalreRex.Organizer.Storage.Entities;
using System;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IMailCompositionMessageLoaderFactory
    {
        IMailMessageLoader Create(Int32? sourceMessageId, Account sourceAccount);
    }
}
