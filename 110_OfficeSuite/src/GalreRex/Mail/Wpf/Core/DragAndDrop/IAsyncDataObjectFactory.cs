/*
 * Builds an AsyncDataObject from a set of mail message infos for drag and drop transfers.
 */
using GalreRex.DragAndDrop.Wpf;
using GalreRex.Mail.Common.DataTransfer;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.DragAndDrop
{
    public interface IAsyncDataObjectFactory
    {
        AsyncDataObject Create(IEnumerable<MailMessagesInfo> messages);
    }
}
