/*
 * Holds a single settable ApplicationView value for a view change.
 */
using GalreRex.Mail.Wpf.Core;

namespace GalreRex.Mail.Wpf.Messages
{
    public class ApplicationViewChangeRequest
    {
        public ApplicationView ApplicationView { get; set; }
    }
}
