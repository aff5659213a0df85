/*
 * Holds the text, search type and logical operator of one search as settable properties.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Wpf.Data
{
    public class SearchOptions
    {
        public string SearchText { get; set; }

        public SearchType SearchType { get; set; }

        public LogicalOperator LogicalOperator { get; set; }
    }
}
