/*
 * Font script categories for theme fonts: Latin, East Asian and complex scripts.
 */
using System.Windows.Forms.VisualStyles;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    public enum FontScriptType
    {
        Latin,
        EastAsian,
        Complex
    }
}
