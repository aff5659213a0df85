/*
 * Message list filters: All, which is the zero default, Unread or Flagged.
 */
namespace GalreRex.Mail.Wpf.Enums
{
    public enum MessageFilter
    {
        All = 0,
        Unread,
        Flagged
    }
}
