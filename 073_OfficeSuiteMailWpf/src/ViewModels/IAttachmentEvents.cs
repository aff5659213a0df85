/*
 * Lets a caller make an object raise its attachment-related events on demand.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels;

public interface IAttachmentEvents
{
    void RaiseAttachmentRelatedEvents();
}
