/*
 * Sends IMAP or SMTP exceptions to telemetry, tagged with the protocol name. The two public
 * methods pass the protocol name and the calling member's name to one shared private sender.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuareFen.Telemetry;

namespace OfficeSuite.Organizer.Core;

public static class LoggerExtensions
{
    private const string ProtocolExceptionTagName = "ProtocolType";
    private const string ImapProtocolName = "IMAP";
    private const string SmtpProtocolName = "SMTP";

    public static void SendImapException(
        this ITelemetry telemetry,
        Exception ex,
        [CallerMemberName] string source = null)
    {
        // The caller's name in source is passed on explicitly, so the private method's own
        // CallerMemberName default (which would be this method's name) is not used.
        telemetry.SendProtocolException(ex, ImapProtocolName, source);
    }

    public static void SendSmtpException(
        this ITelemetry telemetry,
        Exception ex,
        [CallerMemberName] string source = null)
    {
        telemetry.SendProtocolException(ex, SmtpProtocolName, source);
    }

    private static void SendProtocolException(
        this ITelemetry telemetry,
        Exception ex,
        string protocolName,
        [CallerMemberName] string source = null)
    {
        var tags = new Dictionary<string, string>
        {
            { ProtocolExceptionTagName, protocolName }
        };

        // The tags dictionary has one entry, "ProtocolType" set to "IMAP" or "SMTP", which lets
        // telemetry group failures by protocol.
        telemetry.SendException(source, ex, null, tags, true);
    }
}
