/*
 * Account shown on a timeline, with names, email and error flag.
 */
namespace OfficeSuite.Calendar.Controls.Timeline;


public interface ITimelineAccount
{
    string Name { get; }
    string Email { get; }
    string DisplayName { get; }
    bool HasErrors { get; }
}
