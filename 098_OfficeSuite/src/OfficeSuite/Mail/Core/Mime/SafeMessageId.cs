using System.Globalization;
using System.Net.NetworkInformation;
using System.Text;
using MimeKit.Utils;

namespace OfficeSuite.Mail.Core.Mime;

/// <summary>
/// Produces Message-ID values that contain ASCII characters only.
/// </summary>
/// <remarks>
/// A non-ASCII local part is rejected. The domain is
/// IDN-converted to ASCII (<see cref="IdnMapping.GetAscii(string)"/>).
/// </remarks>
internal static class SafeMessageId
{
    private static string cachedHost;

    /// <summary>
    /// Generates a new RFC-compliant Message-ID (RFC 5322 3.6.4) using the ASCII form of the machine's host name as domain.
    /// </summary>
    internal static string Generate()
    {
        return MimeUtils.GenerateMessageId(SafeHost); // Generate an ID using ASCII chars only.
    }

    /// <summary>
    /// Converts a Message-ID header value to its ASCII (Punycoded) equivalent when the domain is a Unicode string (IDN). 
    /// Surrounding angle brackets are removed. An ID that is already ASCII is returned as is.
    /// Returns null when the value is empty, the local part is not ASCII or the domain cannot be converted.
    /// </summary>
    internal static string ToAsciiId(string messageId)
    {
        if (string.IsNullOrEmpty(messageId))
        {
            return null;
        }

        string trimmedId = messageId.Trim();
        // Brackets are stripped only when both are present, so "<abc" keeps its leading bracket.
        if (trimmedId.Length > 1 && trimmedId[0] == '<' && trimmedId[trimmedId.Length - 1] == '>')
        {
            trimmedId = trimmedId.Substring(1, trimmedId.Length - 2);
        }

        // The last '@' splits local part from domain; with no '@' the whole value counts as the
        // local part.
        int at = trimmedId.LastIndexOf('@');
        string localPart = at >= 0 ? trimmedId.Substring(0, at) : trimmedId;
        if (!IsAscii(localPart))
        {
            return null;
        }

        // Nothing to convert when there is no domain or the value is already ASCII.
        if (at < 0 || IsAscii(trimmedId))
        {
            return trimmedId; // already plain ASCII
        }

        // Punycode the IDN domain. If invalid, return null.
        string domain;
        try
        {
            domain = new IdnMapping().GetAscii(trimmedId.Substring(at + 1));
        }
        catch
        {
            return null;
        }

        return localPart + "@" + domain;
    }

    private static bool IsAscii(string value)
    {
        bool result = true;
        foreach (char c in value)
        {
            if (c > 127)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Computed once per process; concurrent first calls may each compute the same value.
    /// </summary>
    private static string SafeHost
    {
        get
        {
            if (cachedHost == null)
            {
                cachedHost = ToAscii(MachineHost);
            }

            return cachedHost;
        }
    }

    private static string MachineHost
    {
        get
        {
            string host;
            try
            {
                host = IPGlobalProperties.GetIPGlobalProperties().HostName;
            }
            catch
            {
                host = "localhost.localdomain";
            }

            // Host names are lowercased so generated IDs use one consistent domain spelling.
            return host.ToLowerInvariant();
        }
    }

    /// <summary>
    /// Non-ASCII characters are dropped, not Punycoded; if nothing remains the fallback host is
    /// used.
    /// </summary>
    private static string ToAscii(string host)
    {
        StringBuilder result = new StringBuilder(host.Length);
        foreach (char c in host)
        {
            if (c < 128)
            {
                result.Append(c);
            }
        }

        return result.Length > 0 ? result.ToString() : "localhost.localdomain";
    }
}
