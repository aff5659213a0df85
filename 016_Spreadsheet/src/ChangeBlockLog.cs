using System;
using System.IO;
using System.Runtime.CompilerServices;
using QuareFen.Logging;
using MiraLor;

namespace Spreadsheet;

/// <summary>
/// Centralizes change-block diagnostics. The arguments are evaluated only if release logging
/// is enabled, which keeps failure paths from paying for diagnostics in normal runs.
/// </summary>
internal static class ChangeBlockLog
{
    private const string Tag = "ChangeBlock";

    /// <summary>
    /// The caller's member, file and line are filled in by the compiler, so call sites pass only
    /// the exception.
    /// </summary>
    public static void Exception(Exception e, [CallerMemberName] string member = "",
        [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
    {
        // The message records that the change block did not end normally, so dispatcher processing
        // remains off afterwards.
        Log.WriteRelease(Tag,
            $"Exception inside a change block at {Path.GetFileName(file)}:{line} {member}; EndChange is skipped and dispatcher processing stays disabled.",
            e);
    }
}
