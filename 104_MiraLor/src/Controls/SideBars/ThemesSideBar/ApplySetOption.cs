/*
 * Scopes for applying a theme set: default, all, matching or selected, where Default is value
 * zero.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Configuration.LocalStorageSettings;
using System.Runtime.CompilerServices;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    public enum ApplySetOption
    {
        Default,
        All,
        Matching,
        Selected        
    }
}
