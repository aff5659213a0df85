/*
 * An abstract Notification subtype with no members of its own, serving as a base for
 * compose-window requests.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Wpf.Core
{
    public abstract class OpenComposeEmailWindowNotification : Notification
    {
    }
}
