/*
 * Declares table editing for a view model: point hit tests classify borders, cells and outside row
 * or column selectors, border and selector queries return int indexes, resize calls take an index
 * with a double position, and four traversal methods move between cells.
 */
using System.Windows;
using DocumentLibrary;

namespace PowerPoint
{
    public interface IViewModelTables
    {
        ShapeIdType SelectedTableId { get; }
        void SwitchToTableSelection();
        void ResizeTableRow(int row, double pos);
        /// <summary>
        /// Takes a PointF, while IsOverTableCell, HorizontalBorderPos and VerticalBorderPos use the
        /// WPF Point and Rect types.
        /// </summary>
        int SelectedRowBorder(PointF pt);
        void ResizeTableColumn(int col, double pos);
        int SelectedColumnBorder(PointF pt);
        void ExtendCellSelection(PointF pt);
        System.Windows.Media.Geometry TableSelectionPath { get; }
        void SelectRow(PointF point);
        void SelectColumn(PointF point);
        bool IsOverOutsideRowSelector(PointF point);
        bool IsOverOutsideColumnSelector(PointF point);
        bool IsOverHorizontalTableBorder(PointF point);
        bool IsOverVerticalTableBorder(PointF point);
        int SelectedOutsideRow(PointF point);
        int SelectedOutsideColumn(PointF point);

        bool CanEditTable { get; }
        void TraverseTableCellLeft();
        void TraverseTableCellRight();
        void TraverseTableCellTop();
        void TraverseTableCellBottom();
        Rect HorizontalBorderPos(int row, double pos);
        Rect VerticalBorderPos(int col, double pos);
        bool IsOverTableCell(Point pt);
        bool IsInsideTable { get; }
    }
}
