/*
 * Supplies attachment data for drags that start in the attachments view. It keeps only the
 * attachment view models among the dragged items and asks the factory to build a data object that
 * offers copy or move.
 */
using System;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using OfficeSuite.DragAndDrop.Wpf;
using OfficeSuite.Mail.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.Core.DragAndDrop
{
  public class AttachmentsDragHandler : IDragSource
  {
    private IAsyncDataObjectFactory factory;

    /// <summary>
    /// The parameterless constructor resolves the factory from the current service locator, so that
    /// locator must be set up before this handler is created.
    /// </summary>
    public AttachmentsDragHandler() : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<IAsyncDataObjectFactory>())
    {
    }

    public AttachmentsDragHandler(IAsyncDataObjectFactory factory)
    {
      this.factory = factory;
    }

    public bool CanStartDrag(IDragInfo dragInfo) => true;

    public void DragCancelled() { }

    public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo) { }

    public void Dropped(IDropInfo dropInfo) { }

    public void StartDrag(IDragInfo dragInfo)
    {
      // Items of any other type in the selection are ignored.
      var attachments = dragInfo.SourceItems.OfType<MailAttachmentViewModel>().ToArray();
      var dataObject = factory.Create(attachments);

      dragInfo.DataObject = dataObject;
      dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
    }

    /// <summary>
    /// The decision on whether this exception is absorbed is delegated to
    /// DefaultDragHandler.IsDragAlreadyInProgress.
    /// </summary>
    public bool TryCatchOccurredException(Exception exception) => DefaultDragHandler.IsDragAlreadyInProgress(exception);
  }
}
