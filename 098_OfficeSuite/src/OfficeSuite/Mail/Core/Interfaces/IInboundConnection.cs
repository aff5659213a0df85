using System;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Core.EventArguments;

namespace OfficeSuite.Mail.Core.Interfaces;

/// <summary>
/// Interface for receiving connection, e.g IMAP, POP3.
/// </summary>
public interface IInboundConnection : IConnectionStatus
{
    /// <summary>
    /// Raised when the connection status changes.
    /// </summary>
    event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged;

    void Disconnect();

    /// <summary>
    /// Capabilities are known only after connecting.
    /// </summary>
    MailCapabilities ServerCapabilities { get; }
}
