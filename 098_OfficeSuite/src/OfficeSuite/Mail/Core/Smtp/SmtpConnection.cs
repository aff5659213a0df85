using System;
using System.Threading;
using MailKit.Net.Smtp;
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;

namespace OfficeSuite.Mail.Core.Smtp;

/// <summary>
/// The account's SMTP connection on MailKit's client: its status follows the client's connect, sign-in and
/// disconnect, as the IMAP connection's does.
/// </summary>
internal class SmtpConnection : SmtpClient, IOutboundConnection
{
    private readonly ILogger logger;
    private readonly object statusLock = new object();
    private RemoteConnectionStatus status;

    public SmtpConnection(ILogger logger)
    {
        this.logger = logger;
        Connected += (sender, e) => Status = RemoteConnectionStatus.Connected;
        Authenticated += (sender, e) => Status = RemoteConnectionStatus.Authenticated;
        Disconnected += (sender, e) => Status = RemoteConnectionStatus.Disconnected;
    }

    public event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged;

    public RemoteConnectionStatus Status
    {
        get
        {
            lock (statusLock)
            {
                return status;
            }
        }

        private set
        {
            ConnectionStatusEventArgs e;
            lock (statusLock)
            {
                if (status == value)
                {
                    return;
                }

                e = new ConnectionStatusEventArgs { OldStatus = status, NewStatus = value };
                status = value;
            }

            ConnectionStatusChanged?.Invoke(this, e);
            logger.Log(LogType.Development, $"SmtpConnection.Status changed: {value}");
        }
    }

    void IOutboundConnection.Send(MimeMessage mailMessageSummary, CancellationToken cancellationToken)
    {
        Send(mailMessageSummary, cancellationToken);
    }

    public void Disconnect()
    {
        if (IsConnected)
        {
            Disconnect(true);
        }
    }
}
