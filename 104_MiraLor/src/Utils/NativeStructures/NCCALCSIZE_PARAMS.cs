using System;
using System.Runtime.InteropServices;
using MiraLor.WindowPlacement;

namespace MiraLor.Utils.NativeStructures
{
    /// <summary>
    /// Managed mirror of the native NCCALCSIZE_PARAMS sent with WM_NCCALCSIZE. Sequential layout
    /// means the field order and types must match the native struct: three RECTs followed by a
    /// pointer. Reordering or retyping any field breaks marshaling. lppos is a raw pointer to a
    /// WINDOWPOS and is only meaningful while the message is being handled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NCCALCSIZE_PARAMS
    {
        /// <summary>
        /// Contains the new coordinates of a window that has been moved or resized, that is,
        /// it is the proposed new window coordinates.
        /// If wParam is TRUE and an application processes this message,
        /// the rectangle contains the coordinates of the resulting client rectangle
        /// </summary>
        internal RECT rect0;

        /// <summary>
        /// If wParam is TRUE, rgrc[1] contains the coordinates of the window before it was moved or resized.
        /// The new coordinates of the window are specified by rgrc[0] and
        /// the new coordinates of the client area are specified by rgrc[2], not the client area of Rect[0]
        /// </summary>
        internal RECT rect1;

        /// <summary>
        /// If wParam is TRUE, rgrc[2] contains the coordinates of the window's client area before the window was moved or resized.
        /// If the window's client area is moving to a different monitor, the system updates the rectangles specified by rgrc[0] and rgrc[1]
        /// </summary>
        internal RECT rect2;

        /// <summary>
        /// Pointer to a WINDOWPOS structure that contains the size and position values specified in the operation.
        /// The new window coordinates are specified in the rgrc[0] and rgrc[1] members of the NCCALCSIZE_PARAMS structure.
        /// </summary>
        internal IntPtr lppos;
    }
}
