/*
 * Lets the user reorder the combine list by dragging one entry within lstBox, and add files by
 * dropping them onto the window from outside. A left press records the item and pointer position,
 * and MouseMove starts a move drag once the pointer passes the system drag distance. DragOver
 * turns the hovered item and the half the pointer is in into destinationIndex and Model.DropIndex,
 * and Drop passes the dragged and destination indexes to Model.DoMove. clickItem and
 * destinationIndex are shared by these handlers and reset after a drag. Closing first hides an
 * open preview instead of closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Utils;
using PDF.Controls;
using PDFEditorApp.NewFile.ViewModels;

namespace PDFEditorApp.Dialogs;

public partial class CombineFilesDialog : TileWindow, IDialogWindow
{
    /// <summary>
    /// Private data format name for the drag payload, so DragOver and Drop react only to drags
    /// started from this list and ignore other data such as file drops.
    /// </summary>
    private const string c_dragDataName = "__MS_PageRange_Index";

    private Point origPos;
    /// <summary>
    /// Item under the last left press, or null after release or a finished drag; ShouldStartDrag
    /// refuses to start while it is null.
    /// </summary>
    private ListBoxItem clickItem;
    /// <summary>
    /// Target index for the move, set in HandleSelectionMoving; -1 means no target.
    /// </summary>
    private int destinationIndex = -1;

    public CombineFilesDialog()
    {
        InitializeComponent();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Disable Esc key close for CombineDialog
        var closeBtn = GetTemplateChild("CloseButton") as Button;
        // GetTemplateChild returns null when the template has no part of that name, so the change
        // is then skipped.
        if (closeBtn != null)
        {
            closeBtn.IsCancel = false;
        }
    }

    protected CombineFilesViewModel Model => DataContext as CombineFilesViewModel;

    public object PageFragment { get; private set; }

    private void lstBox_MouseMove(object sender, MouseEventArgs e)
    {
        // A move with the button up means the earlier press is over, so the stored item is
        // forgotten and a later move cannot start a drag from it.
        if (e.LeftButton == MouseButtonState.Released)
        {
            clickItem = null;
        }

        if (e.LeftButton == MouseButtonState.Pressed &&
            ShouldStartDrag(e) && lstBox.SelectedItem != null && Model.IsPreviewVisibile == false &&
            Keyboard.IsKeyDown(Key.LeftCtrl) == false && Keyboard.IsKeyDown(Key.RightCtrl) == false &&
            Keyboard.IsKeyDown(Key.LeftShift) == false && Keyboard.IsKeyDown(Key.RightShift) == false)

        {
            // The item under the pointer only supplies the drag image; the payload is
            // lstBox.SelectedIndex, which DragOver and Drop read back as the dragged index.
            ListBoxItem item = (((e.OriginalSource) as DependencyObject)).FindParent<ListBoxItem>();
            if (item == null)
            {
                return;
            }

            var pagePreview = item.FindChild<PagePreview>(null);
            if (pagePreview == null)
            {
                return;
            }

            BitmapSource image = DragAndDropManager.ConvertUIElementToImage(pagePreview);
            DataObject data = new DataObject(c_dragDataName, lstBox.SelectedIndex);
            DragAndDropManager.DoDragDrop(lstBox, data, DragDropEffects.Move, image);

            // Clearing the press keeps the next mouse move from starting another drag.
            clickItem = null;
        }
    }

    private bool ShouldStartDrag(MouseEventArgs e)
    {
        if (clickItem == null)
        {
            return false;
        }

        Point mousePos = e.GetPosition(null);
        // Movement on either axis is enough. For example, with a minimum of 4, a press at
        // (100,100) and a move to (103,106) starts a drag because Y moved 6.
        if (Math.Abs(mousePos.Y - origPos.Y) > SystemParameters.MinimumVerticalDragDistance ||
            Math.Abs(mousePos.X - origPos.X) > SystemParameters.MinimumHorizontalDragDistance)
        {
            return true;
        }

        return false;
    }

    private void lstBox_DragOver(object sender, DragEventArgs e)
    {
        // Only an int stored under c_dragDataName is handled; other drags leave both indexes
        // untouched.
        object data = (e.Data as DataObject).GetData(c_dragDataName);
        if (data != null && data is int dragedItemIndex)
        {
            ListBoxItem enteredItem = (((e.OriginalSource as FrameworkElement)) as DependencyObject).FindParent<ListBoxItem>();
            if (enteredItem != null)
            {
                ListBox listBox = e.Source as ListBox;
                int enteredItemIndex = listBox.Items.IndexOf(enteredItem.DataContext);
                if (dragedItemIndex != enteredItemIndex)
                {
                    // DropIndex first points at the hovered item. HandleSelectionMoving resets it
                    // to -1 when the pointer position would leave the item where it is.
                    Model.DropIndex = enteredItemIndex;

                    //determine if mouse pointer is located in first 50% (0-50) of the entered item
                    Point p = e.GetPosition(enteredItem);

                    HandleSelectionMoving(enteredItem, enteredItemIndex, dragedItemIndex, p);
                }
                else
                {
                    // Hovering the dragged item itself, or a spot outside any item, clears both
                    // indexes, so a drop there passes -1 to DoMove.
                    Model.DropIndex = -1;
                    destinationIndex = -1;
                }
            }
            else
            {
                Model.DropIndex = -1;
                destinationIndex = -1;
            }
        }
    }

    private void lstBox_Drop(object sender, DragEventArgs e)
    {
        object data = (e.Data as DataObject).GetData(c_dragDataName);
        if (data != null && data is int dragedItemIndex)
        {
            // destinationIndex comes from the last DragOver. It is -1 before any drag, after a
            // previous drop, or when the pointer is not over another item.
            Model.DoMove(dragedItemIndex, destinationIndex);
            destinationIndex = -1;
        }

        // This runs for every drop on the list, including foreign data, so the indicator and the
        // pressed item are cleared each time.
        Model.DropIndex = -1;
        clickItem = null;
    }


    /// <summary>
    /// Closing while the preview is open only hides the preview and cancels the close; the next
    /// close releases the files and runs CancelCommand with true.
    /// </summary>
    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (Model.IsPreviewVisibile)
        {
            Model.IsPreviewVisibile = false;
            e.Cancel = true;
            return;
        }

        Model.CloseFiles();
        Model.CancelCommand.Execute(true);
    }

    private void HandleSelectionMoving(ListBoxItem enteredItem, int enteredItemIndex, int dragedItemIndex, Point mousePointWithinItem)
    {
        // The hovered item's layout slot is converted into window coordinates; only its Width is
        // used, for the halfway test.
        Rect rectOfEnteredItem = enteredItem.TransformToVisual(this).TransformBounds(LayoutInformation.GetLayoutSlot(enteredItem));

        bool isToTheLeftFromEnteredItemCenter = IsToTheLeftFromCenter(mousePointWithinItem.X, rectOfEnteredItem);

        SetIdicatorLeftOrRight(isToTheLeftFromEnteredItemCenter, enteredItem);

        // Dragging item 2 over item 5 gives 4 on the left half and 5 on the right half. Dragging
        // item 5 over item 2 gives 2 on the left half and 3 on the right half.
        if (enteredItemIndex > dragedItemIndex)
        {
            if (isToTheLeftFromEnteredItemCenter)
            {
                destinationIndex = enteredItemIndex - 1;
            }
            else
            {
                destinationIndex = enteredItemIndex;
            }
        }
        else
        {
            if (isToTheLeftFromEnteredItemCenter)
            {
                destinationIndex = enteredItemIndex;
            }
            else
            {
                destinationIndex = enteredItemIndex + 1;
            }
        }

        // For example, dragging item 2 over the left half of item 3 yields 2, the item's own
        // place, so the indicator is hidden while destinationIndex stays 2.
        ResetDropIndexesIfMovedToSamePlace(destinationIndex, dragedItemIndex);
    }

    private void ResetDropIndexesIfMovedToSamePlace(int destinationIndex, int dragedItemIndex)
    {
        if (destinationIndex == dragedItemIndex)
        {
            Model.DropIndex = -1;
        }
    }

    private bool IsToTheLeftFromCenter(double x, Rect rectOfEnteredItem)
    {
        // x is relative to the item, so it is compared with half the width; a width of 120 gives
        // 60, and x = 40 counts as left.
        double middleOfItem = rectOfEnteredItem.Width / 2;

        return x < middleOfItem;
    }

    private void SetIdicatorLeftOrRight(bool isFirstHalf, ListBoxItem enteredItem)
    {
        // The indicator goes in column 0 for the left half or column 2 for the right half. On the
        // right it is shifted by its own height through a matching negative right margin.
        var indicator = enteredItem.FindChildByType<DropIndicator>();
        var columnInGrid = isFirstHalf ? 0 : 2;
        Grid.SetColumn(indicator, columnInGrid);

        double indicatorHeight = indicator.ActualHeight;
        indicator.Margin = isFirstHalf ? new Thickness(0) : new Thickness(indicatorHeight, 0, -indicatorHeight, 0);
    }

    private void PreviewPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Model.IsPreviewVisibile = false;
    }

    private void PagePreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Marking the click handled stops it from routing further up, so ancestor handlers for the
        // same click do not run.
        e.Handled = true;
    }

    private void PreviewPanel_KeyDown(object sender, KeyEventArgs e)
    {
        // Esc is consumed only while the preview is open; otherwise it passes on.
        if (e.Key == Key.Escape && Model.IsPreviewVisibile)
        {
            Model.IsPreviewVisibile = false;
            e.Handled = true;
        }
    }

    private void TileWindow_Drop(object sender, DragEventArgs e)
    {
        // Files dropped from outside carry their paths under FileDrop; the internal index payload
        // gives null here and is ignored.
        string[] pathToFiles = e.Data.GetData(DataFormats.FileDrop) as string[];
        if (pathToFiles != null)
        {
            Model.AddFiles(pathToFiles);
            e.Effects = DragDropEffects.None;
        }
    }
    
    private void lstBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Runs before the list handles the press and records the item and its window-relative
        // position. A press outside any item stores null, which blocks dragging.
        ListBoxItem item = (((e.OriginalSource) as DependencyObject)).FindParent<ListBoxItem>();
        clickItem = item;
        origPos = e.GetPosition(null);
    }
}
