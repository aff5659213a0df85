using System;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// The kind of an entry written through <see cref="ILogger"/>; one bit each, so a logger can
    /// be told which kinds to show.
    /// </summary>
    [Flags]
    public enum LogType
    {
        Debug = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        Information = 16,
        Development = 32,
        // A listener's state (the unseen-messages notificator's), written as information.
        Status = 64
    }
}
