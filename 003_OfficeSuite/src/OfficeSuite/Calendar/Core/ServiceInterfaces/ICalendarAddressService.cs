/*
 * Turns a relative resource path into a full resource Uri.
 */
namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

public interface ICalendarAddressService
{
    Uri BuildResourceUri(string resourceRelativeUri);
}
