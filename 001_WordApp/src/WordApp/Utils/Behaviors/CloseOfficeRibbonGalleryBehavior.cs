/*
 * Behavior on a RadMenuItem that closes a MiraLor.OfficeRibbonGallery's popup on click. The base
 * class finds the gallery and provides AttachedFunction, while this subclass subscribes Click and
 * calls ClosePopup.
 */
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace WordApp.Utils.Behaviors
{
    public class CloseOfficeRibbonGalleryBehavior : CloseBehaviorFromContextMenuBase<RadMenuItem, MiraLor.OfficeRibbonGallery>
    {
        protected override void AttachToItem()
        {
            base.AssociatedObject.Click += AttachedFunction;
        }

        protected override void DetachFromItem()
        {
            base.AssociatedObject.Click -= AttachedFunction;
        }

        /// <summary>
        /// ClosePopup is used here, unlike the ContextMenu behavior, which sets an IsOpen flag.
        /// </summary>
        protected override void Close(MiraLor.OfficeRibbonGallery itemToClose)
        {
            itemToClose.ClosePopup();
        }
    }
}
