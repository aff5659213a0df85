/*
 * Builds an AsyncDataObject for dragging either mail items, described by a MailItemsInfo, or a
 * list of attachment view models.
 */
using OfficeSuite.DragAndDrop.Wpf;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Wpf.ViewModels;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.Core.DragAndDrop;

public interface IAsyncDataObjectFactory
{
    AsyncDataObject Create(MailItemsInfo mailItemsInfo);

    AsyncDataObject Create(IList<MailAttachmentViewModel> attachments);
}
