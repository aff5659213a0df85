/*
 * Edits a PDF outline by inserting untitled bookmarks, at the root or under an item, and by
 * replacing an item's action. Each new or changed item gets a go-to action built from the active
 * document's current page, and each successful edit then calls PushState on the outline's
 * document. Insertion failures go to PDFApplication.HandleError instead of propagating.
 */
using OfficeSuite.Localization;
using PDF;
using PDFCommon.ViewModels;
using System;

using Action = PDF.Action;

namespace PDFCommon.Bookmarks
{
    public class OutlineEditor
    {

        private Outline _outline;
        public OutlineEditor(Outline outline)
        {
            _outline = outline;            
        }

        public void ChangeAction(OutlineItemViewModel viewModel)
        {
            Outline.Item item = viewModel.Item;
            Action action = CreateBookmarkActionGoTo();

            item.Action = action;
            _outline.Document.PushState();
        }

        /// <summary>
        /// With a parent whose Item is set, inserts an untitled child at newItemIndex, which
        /// defaults to 0 and so puts it first. With a null parent or a null Item, the index
        /// argument is ignored and the bookmark is appended at root level.
        /// </summary>
        public void InsertChild(OutlineItemViewModel parent, int newItemIndex = 0)
        {
            Outline.Item item = parent?.Item;
            if (item != null)
            {
                try
                {
                    Action action = CreateBookmarkActionGoTo();
                    string text = LocalizersRegistry.Localize("Label_Untitled");

                    item.InsertChild(newItemIndex, text, action, false, false, 0u);
                    _outline.Document.PushState();
                }
                catch (Exception exception)
                {
                    PDFApplication.HandleError(exception, true);
                }
            }
            else
            {
                newItemIndex = _outline.ChildCount;
                InsertOnRootLevel(newItemIndex);
            }
        }

        /// <summary>
        /// Places the new bookmark right after child. With no child it is appended to the root;
        /// with a child but no parent it goes into the root; otherwise it goes under parent.
        /// Example: a child at IndexInParent 2 gives new index 3.
        /// </summary>
        public void InsertSibling(OutlineItemViewModel parent, OutlineItemViewModel child)
        {
            int newItemIndex = _outline.ChildCount;
            if (child == null)
            {
                InsertOnRootLevel(newItemIndex);            
            }
            else if(parent == null)
            {
                newItemIndex = child.Item.IndexInParent + 1;
                InsertOnRootLevel(newItemIndex);
            }
            else
            {
                newItemIndex = child.Item.IndexInParent + 1;
                InsertChild(parent, newItemIndex);
            }           
        }


        private void InsertOnRootLevel(int newItemIndex)
        {
            try
            {
                Action action = CreateBookmarkActionGoTo();
                _outline.InsertItem(newItemIndex, LocalizersRegistry.Localize("Label_Untitled"), action, false, false, 0u);
                _outline.Document.PushState();
            }
            catch (Exception exception)
            {
                PDFApplication.HandleError(exception, true);
            }
        }


        /// <summary>
        /// Requires an active document view model. Maps the content origin of the current page into
        /// page space by inverting the content-to-rect transform and builds an XYZ destination
        /// there with null zoom, the same call CreateGoToActionViewModel makes for
        /// PageZoom.Inherited.
        /// </summary>
        private Action CreateBookmarkActionGoTo()
        {
            PdfDocumentViewModel model = PDFApplication.ActivePdfDocumentViewModel;

            PDF.Page page = model.Document.Pages[model.CurrentPage];
            PDF.Matrix matrix = page.MakeTransformMappingContentToRect(0, 0, page.ContentWidth, page.ContentHeight);
            matrix.Invert();

            PDF.Point pt = matrix.ConvertPoint(new PDF.Point(0, 0));

            return ActionGoTo.CreateXYZ(model.Document.Document, page.Id, pt.x, pt.y, null);
        }
    }
}
