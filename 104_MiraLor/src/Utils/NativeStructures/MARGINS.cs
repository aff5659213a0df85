/*
 * Sequential layout keeps the four int fields in native order: left, right, top and bottom, 16
 * bytes in all.
 */
using System.Runtime.InteropServices;

namespace MiraLor.Utils.NativeStructures
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MARGINS
    {
        public int cxLeftWidth;
        public int cxRightWidth;
        public int cyTopHeight;
        public int cyBottomHeight;
    }
}
