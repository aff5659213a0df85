/*
 * Accepts drops on the ExcelView of pivot fields dragged from a list box in this same document,
 * and removes each dropped field from its owner. It never starts a drag of its own. CanDrop checks
 * where the data came from and that the field has an owner. Drop checks the owner again, deletes
 * the field, then applies the change through the pivot table side bar view model.
 */
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.SideBars.PivotTables;

namespace Spreadsheet.Views
{
    using ExcelLibInterop;

    internal class PivotFieldDragAndDropHandler : DragAndDropHandler
    {
        internal PivotFieldDragAndDropHandler(ExcelView view) : base(view)
        {
        }
        internal override bool CanDrag()
        {
            return false;
        }
        internal override bool CanDrop(IDataObject data_object)
        {
            // Only data whose external app id matches this document's id and that carries the
            // pivot field format is accepted.
            if ((DragAndDropUtils.GetExternalAppId(data_object) == ExcelLib.GetDocId() &&
                data_object.GetDataPresent("Quarefen.Sheets.PivotField")))
            {
                ListBoxDragSourceInfo info = data_object.GetData("Quarefen.Sheets.PivotField") as ListBoxDragSourceInfo;
                if (info != null)
                {
                    FrameworkElement elem = info.SourceItem as FrameworkElement;
                    // A field can be removed only if it has an owner; a data context that is not
                    // an AxisField yields false.
                    if ((elem.DataContext as AxisField)?.Owner != null)
                        return true;
                }
            }
            return false;
        }

        internal override bool Drag(IDataObject data_object)
        {
            return false;
        }

        /// <summary>
        /// Drop ignores client_pos and does not compare document ids again; it returns true whether
        /// or not a field was removed.
        /// </summary>
        internal override bool Drop(System.Windows.Point client_pos, IDataObject data_object)
        {
            if (data_object.GetDataPresent("Quarefen.Sheets.PivotField"))
            {
                bool fieldRemoved = false; //changes were applied
                ListBoxDragSourceInfo info = data_object.GetData("Quarefen.Sheets.PivotField") as ListBoxDragSourceInfo;
                if (info != null)
                {
                    FrameworkElement elem = info.SourceItem as FrameworkElement;
                    AxisField field = elem.DataContext as AxisField;
                    if (field?.Owner != null)
                    {
                        field.Owner.DeleteField(field, false);
                        fieldRemoved = true;
                    }
                }
                // ApplyChanges runs only after a deletion, so a drop with no owned field leaves
                // the side bar as it was.
                if (fieldRemoved)
                {
                    ViewModelsFactory.PivotTableSideBarViewModel.ApplyChanges();
                }
            }
            return true;
        }

        /// <summary>
        /// The drop shows as a move because the field is taken out of the pivot, not copied.
        /// </summary>
        internal override DragDropEffects GetDragAndDropEffects()
        {
            return DragDropEffects.Move;
        }
        internal override bool SupportsOrientationDrop()
        {
            return false;
        }
        internal override bool WantCellsSelection()
        {
            return false;
        }
    }
}
