/*
 * Bit flags for filter columns; IsUnread is 1 and IsFlagged is 2, so both together make 3.
 */
using System;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Wpf.Enums;

[Flags]
public enum FilterColumns
{
    None = 0,
    [Description("")] IsUnread = 1 << 0,
    [Description("")] IsFlagged = 1 << 1,
}
