using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Models
{
    /// <summary>
    /// One sort option of a list: whether its direction can be flipped, and its starting direction.
    /// </summary>
    public class SortParams
    {
        public SortType SortType { get; set; }

        public bool CanReverse { get; set; }

        public SortDirection DefaultDirection { get; set; }
    }
}
