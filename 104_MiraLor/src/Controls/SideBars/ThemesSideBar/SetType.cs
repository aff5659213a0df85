/*
 * Origin of a theme set: built-in, custom or temporary, where BuildIn is the default zero value.
 */
using System.Windows.Forms.VisualStyles;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    public enum SetType
    {
        BuildIn,
        Custom,
        Temporary
    }
}
