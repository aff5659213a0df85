/*
 * Internal contract for a theme set that exposes its SetType plus settable current and saved
 * flags.
 */
using System;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    interface IGroupSet
    {
        SetType Type { get; }
        bool IsCurrent { get; set; }
        bool IsSavedSet { get; set; }
    }
}
