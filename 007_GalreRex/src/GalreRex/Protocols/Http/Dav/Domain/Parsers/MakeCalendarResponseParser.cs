/*
 * Treats only status 201 as success. For any other code, the raw response body becomes the error
 * message.
 */
namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

internal class MakeCalendarResponseParser : IResponseParser<MakeCalendarResponse>
{
	public MakeCalendarResponse Parse(string response, int statusCode, string description)
	{
		if (statusCode == 201)
		{
			return new MakeCalendarResponse(statusCode, description);
		}

		return new MakeCalendarResponse(statusCode, description, response);
	}
}
