/*
 * Outbound mail connection that sends a MimeKit message, can be disconnected, and raises an event
 * when its connection status changes. The cancellation token for Send defaults to none.
 */
using System;
using System.Threading;
using MailKit;
using MimeKit;
using OfficeSuite.Organizer.Core.EventArguments;

namespace OfficeSuite.Mail.Core.Interfaces;

/// <summary>
/// Interface for outbound connection, e.g SMTP.
/// </summary>
public interface IOutboundConnection : IConnectionStatus
{
    event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged;

    void Send(MimeMessage mailMessageSummary, CancellationToken cancellationToken = default);

    void Disconnect();
}
