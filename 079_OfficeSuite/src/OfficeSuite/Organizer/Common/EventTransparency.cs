/*
 * How an event marks its time, from Opaque and Transparent to OutOfOffice.
 */
namespace OfficeSuite.Organizer.Common;

public enum EventTransparency
{
    None,
    Opaque,
    Transparent,
    Tentative,
    OutOfOffice,
    WorkingElsewhere
}
