/*
 * Declares read-write values for a page column: number, width, spacing, spacing visibility and
 * enabled flags.
 */
using System.Windows;

namespace OfficeSuite.Wpf.Controls.Rulers
{
    public interface IPageColumnDetails
    {
        int ColumnNum { get; set; }
        int ColumnWidth { get; set; }
        int ColumnSpace { get; set; }
        Visibility ColumnSpaceVisible { get; set; }
        bool Enabled { get; set; }
        bool EnabledLine { get; set; }
    }
}
