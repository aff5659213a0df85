/*
 * Mutable holder of one MessageFilter value for passing filter settings.
 */
using GalreRex.Mail.Wpf.Enums;

namespace GalreRex.Mail.Wpf.Models
{
    public class MessageFilterParams
    {
        public MessageFilter Filter { get; set; }
    }
}
