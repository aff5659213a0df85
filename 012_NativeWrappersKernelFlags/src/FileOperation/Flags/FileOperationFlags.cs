using System;

namespace NativeWrappers.FileOperation.Flags
{
    /// <summary>
    /// The shell's file operation flags (FOF_ and FOFX_) that the callers set.
    /// </summary>
    [Flags]
    public enum FileOperationFlags : uint
    {
        FOF_ALLOWUNDO = 0x40,
        FOFX_ADDUNDORECORD = 0x20000000
    }
}
