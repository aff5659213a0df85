/*
 * Supplies mail message data for drags that start in a message list. Collapsed groups in the
 * selection are expanded and group items are selected before the source's MailItemInfo is read, so
 * grouped rows are part of that selection. That info is then passed to the factory to build the
 * data object.
 */
using System;
using System.Linq;
using System.Windows;
using OfficeSuite.DragAndDrop.Wpf;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Mail.Wpf.Core.DragAndDrop
{
  public class MailMessagesDragHandler : IDragSource
  {
    private readonly IAsyncDataObjectFactory asyncDataObjectFactory;

    public MailMessagesDragHandler(IAsyncDataObjectFactory asyncDataObjectFactory)
    {
      this.asyncDataObjectFactory = asyncDataObjectFactory;
    }

    public bool CanStartDrag(IDragInfo dragInfo) => true;

    public void DragCancelled() { }

    public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo) { }

    public void Dropped(IDropInfo dropInfo) { }

    public void StartDrag(IDragInfo dragInfo)
    {
      if (dragInfo.VisualSource is IGroupItemsContainer container)
      {
        container.ExpandCollapsedGroupsInSelection();
        container.SelectGroupItems();
      }

      // Sources that are not an IMailItemInfoSource holding a MailItemsInfo end the method here,
      // leaving DataObject and Effects unset.
      if (dragInfo.VisualSource is not IMailItemInfoSource {MailItemInfo: MailItemsInfo mailItemsInfo} source)
      {
        return;
      }

      // With zero messages a bare object is used as the data, so the drag still proceeds without
      // starting any storage lookups.
      var count = mailItemsInfo.MessagesInfo.Count();
      if (count > 0)
      {
        dragInfo.DataObject = asyncDataObjectFactory.Create(mailItemsInfo);
      }
      else
      {
        dragInfo.DataObject = new object();
      }

      dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
    }

    public bool TryCatchOccurredException(Exception exception) => DefaultDragHandler.IsDragAlreadyInProgress(exception);
  }
}
