/*
 * Wraps an IMAP connection in MailKit terms. It offers a synchronous Connect, an async
 * AuthenticateAsync, capability queries, NOOP, IDLE and folder lookup by path or namespace, plus
 * Connected, Authenticated and Disconnected events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using MailKit.Net.Imap;
using MailKit;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using MimeKit.Cryptography;

namespace OfficeSuite.Mail.Core.Imap;

internal interface IImapClient
{
    void Connect(CancellationToken shutdownToken);
    bool IsConnected { get; }

    Task AuthenticateAsync(CancellationToken shutdownToken);
    bool IsAuthenticated { get; }
    /// <summary>
    /// ServerCapabilities uses this program's own capability type, while Capabilities is MailKit's
    /// ImapCapabilities flags.
    /// </summary>
    MailCapabilities ServerCapabilities { get; }
    ImapCapabilities Capabilities { get; }


    void NoOp(CancellationToken shutdownToken);

    event EventHandler<DisconnectedEventArgs> Disconnected;
    event EventHandler<ConnectedEventArgs> Connected;
    event EventHandler<AuthenticatedEventArgs> Authenticated;

    FolderNamespaceCollection PersonalNamespaces { get; }
    IMailFolder GetFolder(string path, CancellationToken cancellationToken = default);
    IMailFolder GetFolder(FolderNamespace @namespace);
    IList<IMailFolder> GetFolders(FolderNamespace @namespace, StatusItems items = StatusItems.None, bool subscribedOnly = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// Mirrors the shape of MailKit's ImapClient.Idle, where signalling doneToken ends the IDLE and
    /// cancellationToken aborts the command.
    /// </summary>
    void Idle(CancellationToken doneToken, CancellationToken cancellationToken = default);
    IMailFolder Inbox { get; }
    /// <summary>
    /// quit mirrors MailKit's flag for sending LOGOUT before the connection closes.
    /// </summary>
    void Disconnect(bool quit, CancellationToken cancellationToken = default);
}
