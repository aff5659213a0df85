/*
 * Meeting event for deletion; adds nothing beyond the base fields.
 */
namespace OfficeSuite.Organizer.Core.Messages;

public class MeetingDeletedAction : MeetingAction
{
}
