/*
 * Holds RootKey as a compile-time string constant, so its value is inlined into every assembly
 * that references it.
 */
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common;

namespace MiraLor.Constants
{
    /// <summary>
    /// Telrezo related constants
    /// </summary>
    public static class TelreZo
    {
        public const string RootKey = "$FILEID::BASE:FILEPATH()";
    }
}
