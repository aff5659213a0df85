using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QuareFen.Diagnostics
{
    /// <summary>
    /// Debug assertions that also report each failure through DebugAssertFailed, so the
    /// application can log it.
    /// </summary>
    public static class DebugHelper
    {
        public static event EventHandler<DebugEventArgs> DebugAssertFailed;

        public static void Assert(bool condition, string message,
            [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (!condition)
            {
                DebugAssertFailed?.Invoke(null, new DebugEventArgs(message, memberName, sourceFilePath, sourceLineNumber));
                Debug.Fail(message);
            }
        }

        public static void AssertWithoutMessage(bool condition,
            [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            Assert(condition, string.Empty, memberName, sourceFilePath, sourceLineNumber);
        }

        public class DebugEventArgs : EventArgs
        {
            public DebugEventArgs(string message, string memberName, string sourceFilePath, int sourceLineNumber)
            {
                Message = message;
                MemberName = memberName;
                SourceFilePath = sourceFilePath;
                SourceLineNumber = sourceLineNumber;
            }

            public string Message { get; }
            public string MemberName { get; }
            public string SourceFilePath { get; }
            public int SourceLineNumber { get; }
        }
    }
}
