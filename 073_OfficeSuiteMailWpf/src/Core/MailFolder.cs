using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Mail.Wpf.Core
{
    /// <summary>
    /// A mail folder shown as a list, with its sort and filter preferences and the message (or
    /// thread) to select when the list loads. Two instances are equal for the same account and
    /// folder.
    /// </summary>
    public class MailFolder : AccountSortItem
    {
        public MailFolder(Account account, ulong folderId)
            : base(account)
        {
            FolderId = folderId;
        }

        public ulong FolderId { get; }

        public ulong InitialSelectedMessageId { get; set; }

        public ulong InitialSelectedThreadId { get; set; }

        public override bool Equals(object obj) =>
            obj is MailFolder other && other.GetType() == GetType() && Equals(Account, other.Account) && FolderId == other.FolderId;

        public override int GetHashCode() => ((Account != null ? Account.GetHashCode() : 0) * 397) ^ FolderId.GetHashCode();
    }
}
