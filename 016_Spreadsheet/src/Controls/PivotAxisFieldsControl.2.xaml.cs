/*
 * Supports dragging pivot fields into an axis field list. A visual provider draws a styled label
 * for the dragged item. A drop behaviour hands the dropped items and their insert index to the
 * AxisFieldsViewModel held by the control's DataContext. A converter turns dragged PivotField data
 * into AxisField entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop.Behaviors;
using Telerik.Windows.Controls.Primitives;
using System;

namespace Spreadsheet.Controls
{
    public partial class PivotAxisFieldsControl
    {
        public PivotAxisFieldsControl()
        {
            InitializeComponent();
        }
    }

    public class FieldListVisualProvider: IDragVisualProvider
    {
        private PivotAxisFieldsControl _parent;

        public FieldListVisualProvider(PivotAxisFieldsControl parent)
        {
            _parent = parent;
        }

        public bool UseDefaultCursors => true;
        public System.Windows.FrameworkElement CreateDragVisual(DragVisualProviderState state)
        {
            // Only the first dragged item produces a visual, because the loop returns on its first
            // pass; an empty selection falls through to null.
            foreach (var item in state.DraggedItems)
            {
                var axisField = item as AxisField;
                var label = new System.Windows.Controls.Label();
                label.Content = axisField.EscapedDisplayName;
                // The style is looked up in the parent control's own resources, so DragVisualStyle
                // must be defined there; if it is missing or is not a Style, the label is
                // unstyled.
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

    public class FieldListDropBehaviour : ListBoxDragDropBehavior
    {
        public PivotAxisFieldsControl DataContext { get; set; }
        /// <summary>
        /// This replaces the base drop entirely, so the view model decides where items go; nothing
        /// happens if the control or its DataContext is missing or is not an AxisFieldsViewModel.
        /// </summary>
        public override void Drop(DragDropState state)
        {
            (DataContext?.DataContext as AxisFieldsViewModel)?.Drop(state.DraggedItems,
                state.InsertIndex);
        }

        public override void DragDropCompleted(DragDropState state)
        {
            base.DragDropCompleted(state);
            // After a reorder within the same list the selection is cleared. DataContext is
            // dereferenced here without a null check, so the property must be set.
            if (state.IsSameControl)
            {
                DataContext.FieldsListBox.SelectedItem = null;
            }
        }
    }

    public class FieldConverter : DataConverter
    {
        public override string[] GetConvertToFormats()
        {
            return new string[] { typeof(AxisField).FullName };
        }

        public override object ConvertTo(object data, string format)
        {
            // Looks for PivotField data in the drag payload; if there is none, ConvertTo returns
            // null.
            var iList = DataObjectHelper.GetData(data, typeof(PivotField).FullName, false) as System.Collections.IEnumerable;
            if (iList is not null)
            {
                // The result is a deferred LINQ sequence. Numeric fields default to Sum and all
                // others to Count. The index is stored in string form, so 3 becomes "3".
                return iList.OfType<PivotField>().Select(c => new AxisField
                {
                    Index = c.Index.ToString(),
                    Name = c.Name,
                    SubtotalKind = c.IsNumeric ? ExcelLibInterop.SubtotalType.Sum : ExcelLibInterop.SubtotalType.Count,
                    NumberFormat = c.NumberFormat
                });
            }

            return null;
        }
    }
}
