using System;
using System.Collections.Generic;
using MimeKit;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Mail.Wpf.Core;

/// <summary>
/// What a conversation row shows of its messages: the subject without its reply and forward
/// prefixes, and the distinct names of the senders and recipients.
/// </summary>
public static class ThreadHelper
{
    private static readonly string[] SubjectPrefixes = { "re:", "fw:", "fwd:" };

    public static string ProcessSubject(string subject)
    {
        var result = (subject ?? string.Empty).Trim();
        var removed = true;

        while (removed)
        {
            removed = false;
            foreach (var prefix in SubjectPrefixes)
            {
                if (result.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    result = result.Substring(prefix.Length).TrimStart();
                    removed = true;
                }
            }
        }

        return result;
    }

    public static void ProcessSenderCache(string senderCache, List<string> senders)
    {
        AddNames(senderCache, senders);
    }

    public static void ProcessToCache(string toCache, List<string> to)
    {
        AddNames(toCache, to);
    }

    /// <summary>
    /// A cache holds an address list as the message gave it; each mailbox counts once, by its
    /// display name or else its address.
    /// </summary>
    private static void AddNames(string cache, List<string> names)
    {
        if (string.IsNullOrWhiteSpace(cache))
        {
            return;
        }

        if (!InternetAddressList.TryParse(cache, out var addresses))
        {
            AddName(cache.Trim(), names);
            return;
        }

        foreach (var mailbox in addresses.Mailboxes)
        {
            AddName(string.IsNullOrEmpty(mailbox.Name) ? mailbox.Address : mailbox.Name, names);
        }
    }

    /// <summary>
    /// A thread's sort keys: its own id for an id key, and for every other key the value of the
    /// message that this sort puts first, so a thread stands where its first message would.
    /// </summary>
    public static IComparable[] CreateThreadComparables(ListItemId threadId, SortProperty[] sortProperties, IReadOnlyList<IComparable[]> messages)
    {
        var comparables = new IComparable[sortProperties.Length];

        for (var i = 0; i < sortProperties.Length; i++)
        {
            if (sortProperties[i].Type == SortPropertyType.Id)
            {
                comparables[i] = threadId;
                continue;
            }

            IComparable first = null;
            foreach (var message in messages)
            {
                var value = message[i];
                if (first == null || (value != null && sortProperties[i].Compare(value, first) < 0))
                {
                    first = value;
                }
            }

            comparables[i] = first;
        }

        return comparables;
    }

    private static void AddName(string name, List<string> names)
    {
        if (!string.IsNullOrEmpty(name) && !names.Contains(name))
        {
            names.Add(name);
        }
    }
}
