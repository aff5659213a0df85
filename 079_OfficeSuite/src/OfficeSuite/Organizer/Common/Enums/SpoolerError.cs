/*
 * Errors a spooler can report, with None being the zero default.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum SpoolerError
    {
        None,
        ServerNotFound,
        ServerBusy
    }
}
