using System;

namespace OfficeSuite.Controls.Wpf.Utils
{
    /// <summary>
    /// Represents the conditions under which a popup should be closed.
    /// </summary>
    /// <remarks>
    /// This in enumeration supports a bitwise combination of its member values.
    /// </remarks>
    [Flags]
    public enum PopupCloseMode
    {
        /// <summary>
        /// The popup should not be closed based on mouse interactions.
        /// </summary>
        None = 0,

        /// <summary>
        /// The popup should close when a mouse button is pressed.
        /// </summary>
        MouseButtonDown = 1,

        /// <summary>
        /// The popup should close when a mouse button is released.
        /// </summary>
        MouseButtonUp = 2,

        /// <summary>
        /// The popup should close when keyboard focus moves to another element.
        /// </summary>
        LostFocus = 4,
    }
}
