/*
 * Groups a sort type with a reversal flag and a default SortDirection, all settable.
 */
using GalreRex.Mail.Wpf.Enums;
using GalreRex.Storage.Enums;

namespace GalreRex.Mail.Wpf.Models
{
    public class MessageSortParams
    {
        public MessageSort SortType { get; set; }

        public bool CanReverse { get; set; }

        public SortDirection DefaultDirection { get; set; }
    }
}
