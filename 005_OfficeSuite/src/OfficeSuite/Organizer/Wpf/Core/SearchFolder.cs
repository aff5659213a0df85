using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Wpf.Core
{
    /// <summary>
    /// A search shown as a list: the text searched for, its scope and the folder that the scope
    /// starts from.
    /// </summary>
    public class SearchFolder : AccountSortItem
    {
        public SearchFolder(Account account, string searchText, SearchType searchType, ulong sourceFolderId)
            : base(account)
        {
            SearchText = searchText;
            SearchType = searchType;
            SourceFolderId = sourceFolderId;
        }

        public string SearchText { get; }

        public SearchType SearchType { get; }

        public ulong SourceFolderId { get; }
    }
}
