/*
 * Message object carrying a settable ApplicationView value for whoever receives it.
 */
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf.Messages;

public class ApplicationViewChangeRequest
{
    public ApplicationView ApplicationView { get; set; }
}
