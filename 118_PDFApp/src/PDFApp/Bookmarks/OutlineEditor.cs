/*
 * Edits a PDF outline (bookmarks) shown in a RadTreeView: it replaces an item's action, or inserts
 * a new untitled item as a child, as a sibling or at the root level. Each new or changed item gets
 * a go-to action built from the page currently shown by the main window's document view model.
 * After each successful change the document's PushState is called with an empty PDF.Dictionary.
 * After an insert, the matching tree container is put into edit mode once the dispatcher is idle,
 * so the title can be typed at once; insert failures go to App.HandleError.
 */
using System;
using System.Windows.Threading;
using PDFApp.BusinessLayer;

namespace PDFApp.Bookmarks
{
    public class OutlineEditor
    {
        Telerik.Windows.Controls.RadTreeView _treeView;

        PDF.Outline _outline;

        public OutlineEditor(PDF.Outline outline, Telerik.Windows.Controls.RadTreeView treeView)
        {
            _outline = outline;
            _treeView = treeView;
        }


        public void ChangeAction(Telerik.Windows.Controls.RadTreeViewItem treeViewItem)
        {
            // The tree item's data item must be a PDF.Outline.Item or the cast throws, and this
            // method has no catch, so errors reach the caller.
            var outlineItem = (PDF.Outline.Item)treeViewItem.Item;
            var newAction = CreateBookmarkActionGoTo();

            outlineItem.Action = newAction;
            _outline.Document.PushState(new PDF.Dictionary());
        }

        public void InsertChild(Telerik.Windows.Controls.RadTreeViewItem radTreeViewItem, Int32 newItemIndex = 0)
        {
            // A null tree item, or one whose data item is not a PDF.Outline.Item, takes the else
            // branch, which appends at the root level and ignores newItemIndex.
            var parentOutline = radTreeViewItem?.Item as PDF.Outline.Item;

            if (parentOutline != null)
            {
                try
                {
                    var newAction = CreateBookmarkActionGoTo();
                    parentOutline.InsertChild(newItemIndex, OfficeSuite.Localization.LocalizersRegistry.Localize("Label_Untitled"), newAction);
                    _outline.Document.PushState(new PDF.Dictionary());
                    // The same index is used to find the new child's container under
                    // radTreeViewItem.
                    EditNewItem(radTreeViewItem, newItemIndex);
                }
                catch (Exception e)
                {
                    App.HandleError(e);
                }
            }
            else
            {
                newItemIndex = _outline.ChildCount;
                InsertOnRootLevel(newItemIndex);
            }
        }

        public void InsertSibling(Telerik.Windows.Controls.RadTreeViewItem parentTreeViewItem,
            Telerik.Windows.Controls.RadTreeViewItem childTreeViewItem)
        {
            // The default index equals the root child count, so with no selected item the new
            // bookmark is appended after the last root item.
            int newItemIndex = _outline.ChildCount;
            if (childTreeViewItem == null)
            {
                InsertOnRootLevel(newItemIndex);
            }
            else
            {
                //root element
                if (parentTreeViewItem == null)
                {
                    // Root-level siblings use the tree container's Index: a selected item at index
                    // 2 puts the new one at 3, right after it.
                    newItemIndex = childTreeViewItem.Index + 1;
                    InsertOnRootLevel(newItemIndex);
                }
                else
                {
                    // Nested siblings use the outline item's IndexInParent and go through
                    // InsertChild under the parent tree item.
                    newItemIndex = ((PDF.Outline.Item)childTreeViewItem.Item).IndexInParent + 1;
                    InsertChild(parentTreeViewItem, newItemIndex);
                }
            }
        }

        void InsertOnRootLevel(Int32 newItemIndex)
        {
            try
            {
                var action = CreateBookmarkActionGoTo();
                _outline.InsertItem(newItemIndex, OfficeSuite.Localization.LocalizersRegistry.Localize("Label_Untitled"), action);
                _outline.Document.PushState(new PDF.Dictionary());
                EditNewItem(null, newItemIndex);
            }
            catch (Exception e)
            {
                App.HandleError(e);
            }
        }

        /// <summary>
        /// The matrix maps page content onto the rectangle (0, 0, Width, Height); its inverse turns
        /// the rectangle origin back into content coordinates, which become the XYZ target on the
        /// current page, with null as the last argument.
        /// </summary>
        PDF.Action CreateBookmarkActionGoTo()
        {
            // The main window's DataContext must be a PdfDocumentViewModel, otherwise the cast
            // throws.
            PdfDocumentViewModel pdfDocumentViewModel = (PdfDocumentViewModel)MiraLor.EldaNix.Current.MainWindow.DataContext;
            PDF.Page page = pdfDocumentViewModel.Document.Pages[pdfDocumentViewModel.CurrentPage];
            PDF.Matrix m = page.MakeTransformMappingContentToRect(0, 0, page.Width, page.Height);
            m.Invert();
            PDF.Point startPoint = m.ConvertPoint(new PDF.Point(0, 0));
            return PDF.ActionGoTo.CreateXYZ(page.Id, startPoint.x, startPoint.y, null);
        }

        private void EditNewItem(Telerik.Windows.Controls.RadTreeViewItem treeViewItem, int newItemIndex)
        {
            if (treeViewItem != null)
            {
                // The parent is expanded first so its child containers get generated; the nested
                // BeginInvoke, also at ApplicationIdle, runs after that, so ContainerFromIndex can
                // find the new item. If no container exists yet, edit mode is silently skipped.
                treeViewItem.Dispatcher.BeginInvoke(new Action(() =>
                {
                    treeViewItem.IsExpanded = true;

                    treeViewItem.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var parentContainer = treeViewItem.ItemContainerGenerator.ContainerFromIndex(newItemIndex) as Telerik.Windows.Controls.RadTreeViewItem;
                        if (parentContainer != null)
                        {
                            parentContainer.IsInEditMode = true;
                        }
                    }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            else
            {
                // Root-level items are looked up on the tree view itself; with no tree view,
                // nothing enters edit mode.
                if (_treeView != null)
                {
                    _treeView.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var parentContainer = _treeView.ItemContainerGenerator.ContainerFromIndex(newItemIndex) as Telerik.Windows.Controls.RadTreeViewItem;
                        if (parentContainer != null)
                        {
                            parentContainer.IsInEditMode = true;
                        }
                    }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
            }
        }
    }
}
