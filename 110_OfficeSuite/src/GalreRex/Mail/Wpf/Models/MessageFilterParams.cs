/*
 * Settable holder for a single MessageFilter value.
 */
using GalreRex.Mail.Wpf.Enums;

namespace GalreRex.Mail.Wpf.Models
{
    public class MessageFilterParams
    {
        public MessageFilter Filter { get; set; }
    }
}
