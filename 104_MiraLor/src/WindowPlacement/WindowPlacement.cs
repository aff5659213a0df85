/*
 * Sequential layout fixes the field order to match native WINDOWPLACEMENT, and Serializable lets
 * placements be serialized.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraLor.WindowPlacement
{
    [StructLayout(LayoutKind.Sequential)]
    [Serializable]
    public struct WINDOWPLACEMENT
    {
        public int Length;
        public int Flags;
        public int ShowCmd;
        public POINT MinPosition;
        public POINT MaxPosition;
        public RECT NormalPosition;
    }
}
