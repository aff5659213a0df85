/*
 * Defines the mail layer's address types: a plain address with a display name, and two subclasses
 * that stand for a group in a recipient list. One refers to a stored group by account and id; the
 * other carries its members inline. Both subclasses pass an empty Address to the base, so their
 * Address cannot be used as a mailbox until the group is expanded. MailMessageAddressGroupMetadata
 * records which field a group entry sat in and at what index.
 */
namespace OfficeSuite.Mail.Core;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Mail message address
/// (inspired by MimeKit.InternetAddress)
/// </summary>
public class MailMessageAddress
{
    public MailMessageAddress(string address, string name)
    {
        this.Address = address;
        this.Name = name;
    }

    public string Address { get; }

    public string Name { get; }
}

public class MailMessageAddressGroupReference : MailMessageAddress
{
    public MailMessageAddressGroupReference(OfficeSuite.Organizer.Common.Data.Account account, ulong id, string name)
        : base(string.Empty, name)
    {
        this.Account = account;
        this.Id = id;
    }

    public OfficeSuite.Organizer.Common.Data.Account Account { get; }

    public ulong Id { get; }
}

public class MailMessageAddressGroup : MailMessageAddress
{
    public MailMessageAddressGroup(string name, IEnumerable<MailMessageAddress> addresses)
        : base(string.Empty, name)
    {
        // Members are copied into a list here, so later changes to the passed sequence do not
        // reach the group, and a lazy sequence is evaluated only once.
        this.Addresses = addresses.ToList();
    }

    public IReadOnlyList<MailMessageAddress> Addresses { get; }
}

public class MailMessageAddressGroupMetadata
{
    public int AccountId { get; set; }

    public ulong GroupId { get; set; }

    public OfficeSuite.Mail.Common.Enums.MailMessageSummaryAddressTypes Type { get; set; }

    /// <summary>
    /// Zero-based index of the group entry within its address field, counting the non-group entries
    /// before it.
    /// </summary>
    public int Position { get; set; }
}
