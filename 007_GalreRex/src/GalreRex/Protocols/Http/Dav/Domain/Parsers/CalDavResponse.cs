namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

/// <summary>
/// Base for all response types; the primary constructor leaves Description null.
/// </summary>
public class CalDavResponse(int statusCode)
{
	public CalDavResponse(int statusCode, string description) : this(statusCode)
	{
		Description = description;
	}

	/// <summary>
	/// A message may be provided by the server describing
	/// the error that occurred. Message is a human-readable
	/// explanation of what went wrong.
	/// </summary>
	public string Description { get; }

	/// <summary>
	/// The range is inclusive: 200 through 299 succeed, while 199 and 300 do not. It is virtual so
	/// subclasses can override it.
	/// </summary>
	public virtual bool IsSuccessful => StatusCode is >= 200 and <= 299;

	/// <summary>
	/// Status code that that corresponds to a specific message. In our case it is properties.
	/// </summary>
	public int StatusCode { get; } = statusCode;

	public override string ToString()
	{
		return $"CalDav response - StatusCode: {StatusCode}, Description: {Description}";
	}
}
