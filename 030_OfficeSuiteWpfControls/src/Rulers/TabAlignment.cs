/*
 * Lists five tab alignments; Left, value zero, is the default.
 */
using System;

namespace OfficeSuite.Wpf.Controls.Rulers
{
    public enum TabAlignment
    {
        Left,
        Center,
        Right,
        Decimal,
        Bar
    }
}
