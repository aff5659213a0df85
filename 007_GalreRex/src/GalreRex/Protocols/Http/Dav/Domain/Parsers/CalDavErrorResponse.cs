/*
 * Adds an optional error message to a CalDAV response. Only the three-argument constructor sets
 * it, storing its errorName argument, so the other overloads leave it null.
 */
namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public class CalDavErrorResponse : CalDavResponse
{
	public string ErrorMessage { get; }

	public CalDavErrorResponse(int statusCode) : base(statusCode)
	{
	}

	public CalDavErrorResponse(int statusCode, string description) : base(statusCode, description)
	{
	}

	public CalDavErrorResponse(int statusCode, string description, string errorName) : base(statusCode, description)
	{
		ErrorMessage = errorName;
	}
}
