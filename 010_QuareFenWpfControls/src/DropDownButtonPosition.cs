using Prism.Logging;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// Which side of the button the drop-down popup appears on. The explicit values matter if
    /// positions are stored or compared as numbers.
    /// </summary>
    public enum DropDownButtonPosition
    {
        /// <summary>
        /// Display popup on right side of button.
        /// </summary>
        Right = 0,

        /// <summary>
        /// Display popup on bottom side of button.
        /// </summary>
        Bottom = 1,

        /// <summary>
        /// Display popup on left side of button.
        /// </summary>
        Left = 2,

        /// <summary>
        /// Display popup on top side of button.
        /// </summary>
        Top = 3
    }
}
