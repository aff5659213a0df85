using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Mail.Core.Interfaces;

/// <summary>
/// Describes the status of the connection.
/// </summary>
public interface IConnectionStatus
{
    /// <summary>
    /// The remote connection status.
    /// </summary>
    RemoteConnectionStatus Status { get; }
}
