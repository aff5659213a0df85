/*
 * Outcome of a calendar creation: only whether it succeeded.
 */
namespace OfficeSuite.Protocols.Http.Dav.Communication.MkCalendar;

public class CreateCalendarResult
{
    public bool Succeeded { get; set; }
}
