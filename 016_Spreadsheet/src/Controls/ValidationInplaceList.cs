using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ExcelLibInterop;
using QuareFen.Wpf.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.Views;
using Point = System.Windows.Point;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// The drop-down button that the sheet view shows beside a cell whose data validation offers a list: opening it
    /// starts the cell's editing, whose formula box lists the allowed values.
    /// </summary>
    public class ValidationInplaceList : GridControl
    {
        private readonly MSToggleButton drop_down = new MSToggleButton();

        internal ValidationInplaceList(ExcelRange range, AnchorSide side, Point nonScaledOffset)
            : base(range, side, nonScaledOffset)
        {
            drop_down.Content = new Image { Source = SheetsResources.FilterArrowImage, Stretch = Stretch.None };
            drop_down.Click += (sender, e) => DoOpen();
            Content = drop_down;
            IsZoomAware = true;
        }

        internal void ChangeCell(ExcelRange range)
        {
            Range = range;
            drop_down.IsChecked = false;
        }

        protected override void DoOpen()
        {
            drop_down.IsChecked = false;
            if (Range?.ActiveCell != null)
            {
                GlobalControlEvents.OnRequestCellEditing(this, new RequestCellEditingEventArgs(Range.ActiveCell, true));
            }
        }
    }
}
