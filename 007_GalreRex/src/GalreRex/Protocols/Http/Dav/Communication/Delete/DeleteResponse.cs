/*
 * Empty result type marking a finished DELETE; it carries no data.
 */
namespace OfficeSuite.Protocols.Http.Dav.Communication.Delete;

public class DeleteResponse
{
}
