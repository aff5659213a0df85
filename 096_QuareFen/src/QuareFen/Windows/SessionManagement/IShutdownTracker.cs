/*
 * Declares EndSessionFlags, a flags enum with the native end-session bits, and ISessionEndTracker,
 * which raises an event when an end-session message arrives. Because of [Flags], the values
 * combine by bitwise OR; for example, LOGOFF | CRITICAL is 0xC0000000.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace QuareFen.Windows.SessionManagement;

[SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Match native enum names.")]
[Flags]
public enum EndSessionFlags : uint
{
    /// <summary>
    /// 2147483648 is 0x80000000, the top bit, which does not fit in int; this is why the underlying
    /// type is uint.
    /// </summary>
    ENDSESSION_LOGOFF = 2147483648u,
    ENDSESSION_CRITICAL = 1073741824u,
    ENDSESSION_CLOSEAPP = 1u,
};

public interface ISessionEndTracker
{
    event EventHandler<EndSessionMessageEventArgs> EndSessionMessageReceived;
}
