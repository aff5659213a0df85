/*
 * Result of creating a calendar. It adds nothing and reuses CalDavErrorResponse's constructors, so
 * ErrorMessage is set only by the three-argument form.
 */
namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public class MakeCalendarResponse : CalDavErrorResponse
{
	public MakeCalendarResponse(int statusCode) : base(statusCode)
	{
	}

	public MakeCalendarResponse(int statusCode, string description) : base(statusCode, description)
	{
	}

	public MakeCalendarResponse(int statusCode, string description, string errorMessage) : base(statusCode, description, errorMessage)
	{
	}
}
