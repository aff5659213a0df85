/*
 * Turns response text, status and description into a covariant TResponse.
 */
namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public interface IResponseParser<out TResponse>
{
    TResponse Parse(string response, int statusCode, string description);
}
