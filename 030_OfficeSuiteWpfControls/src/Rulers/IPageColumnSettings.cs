/*
 * Declares read-write page column settings: equal widths, line between, cursor column and X.
 */
namespace OfficeSuite.Wpf.Controls.Rulers
{
    public interface IPageColumnSettings
    {
        bool EqualColumnWidth { get; set; }
        bool LineBetween { get; set; }
        int CurrentCursorPageColumn { get; set; }

        int CursorPageX { get; set; }
    }
}
