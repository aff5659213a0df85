/*
 * Supports dragging fields out of pivot axes into the all-fields list, which removes them from
 * their axis. A visual provider draws a styled label for the dragged PivotField. A drop behaviour
 * refuses drops from the same list, deletes each dropped field from its owner and then calls
 * FieldsViewModel.ApplyChanges. A converter maps dragged AxisField data to PivotField items that
 * keep the original owner, which the drop uses for the deletion.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using Telerik.Windows.Input;
using Telerik.Windows.DragDrop.Behaviors;
using Telerik.Windows.Controls.Primitives;


namespace Spreadsheet.Controls
{
    public partial class PivotFieldsLayoutControls
    {
        public PivotFieldsLayoutControls()
        {
            InitializeComponent();
        }
    }

    public class AllFieldsVisualProvider: IDragVisualProvider
    {
        private PivotFieldsLayoutControls _parent;

        public AllFieldsVisualProvider(PivotFieldsLayoutControls parent)
        {
            _parent = parent;
        }

        public bool UseDefaultCursors => true;
        public FrameworkElement CreateDragVisual(DragVisualProviderState state)
        {
            // Only the first dragged item is drawn; with no items the method returns null.
            foreach (var item in state.DraggedItems)
            {
                var pivotField = item as PivotField;
                var label = new Label();
                label.Content = pivotField.DisplayName;
                // DragVisualStyle must be in this control's resources for the label to be styled.
                label.Style = _parent.Resources["DragVisualStyle"] as System.Windows.Style;
                return label;
            }

            return null;
        }

        public System.Windows.Point GetDragVisualOffset(DragVisualProviderState state)
        {
            return new System.Windows.Point(0, 0);
        }
    }

    public class AllFieldsListDropBehaviour : ListBoxDragDropBehavior
    {
        public PivotFieldsLayoutControls DataContext { get; set; }

        /// <summary>
        /// Dragging within the all-fields list yields no effect, so this list cannot be reordered;
        /// drops from another control count as moves.
        /// </summary>
        public override DragDropEffects GetDragDropEffects(DragDropState state)
        {
            if (state.IsSameControl)
            {
                return DragDropEffects.None;
            }

            return DragDropEffects.Move;
        }


        /// <summary>
        /// Drop does not call the base behaviour, so nothing is inserted into this list; the field
        /// leaves its axis through its Owner instead.
        /// </summary>
        public override void Drop(DragDropState state)
        {
            bool fieldParentChanged = false;
            bool pivotTableUpdateNeeded = false;

            foreach (var item in state.DraggedItems)
            {
                var pivotField = item as PivotField;
                // Items that are not PivotField, or that have no owner, are skipped; converted
                // items get their Owner from the AxisField they came from.
                if (pivotField is not null  && pivotField.Owner is not null)
                {
                    pivotField.Owner.DeleteField(pivotField, false);
                    fieldParentChanged = true;
                }

                // Once one field has been deleted, ApplyChanges runs on that item's pass and on
                // every later pass of the loop; for example, three owned fields call it three
                // times.
                if (fieldParentChanged)
                {
                    (DataContext?.DataContext as FieldsViewModel)?.ApplyChanges();
                }

                if (pivotTableUpdateNeeded)
                {
                    (DataContext?.DataContext as FieldsViewModel)?.UpdateFromModel();
                }
            }
        }

        /// <summary>
        /// Returning false tells the base ListBoxDragDropBehavior the items are not being moved, so
        /// it does not remove them from the source list itself; removal happens through DeleteField
        /// in Drop.
        /// </summary>
        protected override bool IsMovingItems(DragDropState state)
        {
            return false;
        }
    }

    public class AllFieldsConverter : DataConverter
    {
        public override string[] GetConvertToFormats()
        {
            return new string[] { typeof(PivotField).FullName };
        }

        public override object ConvertTo(object data, string format)
        {
            var iList = DataObjectHelper.GetData(data, typeof(AxisField).FullName, false) as System.Collections.IEnumerable;
            if (iList is not null)
            {
                // Any values field in the payload aborts the whole conversion with
                // InvalidCastException, so the values entry can never become a PivotField.
                if (iList.OfType<AxisField>().FirstOrDefault(c => c.IsValuesField) is not null)
                {
                    throw new InvalidCastException();
                }
                
                // uint.Parse reverses the string index written by FieldConverter, so "3" becomes
                // 3; a non-numeric index throws FormatException. The sequence is deferred, so
                // parsing happens when it is enumerated.
                return iList.OfType<AxisField>().Select(c => new PivotField
                {
                    Index = uint.Parse(c.Index),
                    Name = c.Name,
                    NumberFormat = c.NumberFormat,
                    Owner = c.Owner
                });
            }

            // A payload without AxisField data gives null.
            return null;
        }
    }
}
