/*
 * Carries a chosen SortType as an immutable message, set once through the constructor.
 */
namespace OfficeSuite.Mail.Wpf.Messages
{
    using OfficeSuite.Organizer.Wpf.Enums;

    public class MailSortTypeMessage
    {
        public MailSortTypeMessage(SortType sortType)
        {
            SortType = sortType;
        }

        public SortType SortType { get; private set; }
    }
}
