/*
 * Message list filters: all, unread or flagged, each carrying a Description attribute with a key
 * string.
 */
using System.ComponentModel;

namespace OfficeSuite.Mail.Wpf.Enums
{
    public enum MessageFilter
    {
        [Description("MessageFilter_All")]
        All,
        [Description("MessageFilter_Unread")]
        Unread,
        [Description("MessageFilter_Flagged")]
        Flagged
    }
}
