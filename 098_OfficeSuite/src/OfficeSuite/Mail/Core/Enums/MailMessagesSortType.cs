/*
 * Sort choices for message lists. Each choice has a Description attribute whose text can be read
 * through reflection to name what the sort uses.
 */
using System.ComponentModel;

namespace OfficeSuite.Mail.Core.Enums;

public enum MailMessagesSortType
{
    /// <summary>
    /// DateReceived and DateSent have the same description text, so code keyed on that text cannot
    /// tell the two sorts apart.
    /// </summary>
    [Description("UtcDeliveryDate")]
    DateReceived,
    [Description("UtcDeliveryDate")]
    DateSent,
    [Description("Subject")]
    Subject,
    [Description("SenderCache")]
    From,
    [Description("ToCache")]
    To,
    [Description("AttachmentsCount")]
    HasAttachments,
    [Description("")]
    IsDraft,
    [Description("")]
    IsFlagged,
    [Description("")]
    IsUnread,
    [Description("Size")]
    Size,
    [Description("Importance")]
    Importance
}
