/*
 * Declares interface contracts, with no implementation, for page column layout. One interface
 * gives per-column values, enabled states and automation ids. The other gives settings that span
 * all columns, such as equal widths, a line between columns and cursor position.
 */
using quarefen.wordbe;
using MiraLor;

namespace WordApp
{
    public interface IPageColumnDetails
    {
        int ColumnNum { get; set; }
        int ColumnWidth { get; set; }
        int ColumnSpace { get; set; }
        System.Windows.Visibility ColumnSpaceVisible { get; set; }
        bool Enabled { get; set; }
        bool EnabledLine { get; set; }
        string WidthAutomationId { get; }
        string SpaceAutomationId { get; }
    }

    public interface IPageColumnSettings
    {
        bool EqualColumnWidth { get; set; }
        bool LineBetween { get; set; }
        int CurrentCursorPageColumn { get; set; }
        int CursorPageX { get; set; }
    }
}
