/*
 * Forwards native-library log messages to the application log under the "C++" tag, at release
 * level while ReleaseMode stays true.
 */
using System;
using QuareFen.Logging;
using System.Windows;
using System.Windows.Interop;

namespace Spreadsheet
{
    class LogWriter : ExcelLibInterop.LogWriter
    {
        public override void WriteLog(string message)
        {
            // Braces are doubled into their literal-brace escapes; a null message passes through
            // as null.
            var messageToLog = message?.Replace("{", "{{")?.Replace("}", "}}");

            if (ReleaseMode)
            {
                Log.WriteRelease("C++", messageToLog);
                return;
            }

            Log.WriteDebug("C++", messageToLog);
        }

        private static bool ReleaseMode { get; set; } = true;
    }
}
