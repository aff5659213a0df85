/*
 * Holds a mail view's saved choices: the selected message, sort key and direction, and filter.
 * Nullable members can stay unset.
 */
using GalreRex.Mail.Core;
using GalreRex.Mail.Wpf.Enums;
using GalreRex.Storage.Enums;
using SortDirection = GalreRex.Storage.Enums.SortDirection;

namespace GalreRex.Mail.Wpf.Data
{
    public class MailPreferences
    {
        public int? SelectedMailId { get; set; }
        public MessageSort? SortType { get; set; }
        public SortDirection? SortDirection { get; set; }
        public FilterOptions Filter { get; set; }
    }
}
