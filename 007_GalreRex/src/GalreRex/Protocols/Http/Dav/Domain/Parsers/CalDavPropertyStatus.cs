using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public class CalDavPropertyStatus(XName name, int statusCode, string description)
{
	/// <summary>
	/// Description stays null when only name and status are known.
	/// </summary>
	public CalDavPropertyStatus(XName name, int statusCode) : this(name, statusCode, null)
	{
	}

	/// <summary>
	/// A message may be provided by the server describing
	/// the error that occurred. Message is a human-readable
	/// explanation of what went wrong.
	/// </summary>
	public string Description { get; } = description;

	/// <summary>
	/// Any 2xx status counts as success: 207 succeeds, 404 does not. It is virtual, so subclasses
	/// can change the rule.
	/// </summary>
	public virtual bool IsSuccessful => StatusCode is >= 200 and <= 299;

	public XName Name { get; } = name;

	/// <summary>
	/// Status code that that corresponds to a specific message. In our case it is properties.
	/// </summary>
	public int StatusCode { get; } = statusCode;

	public override string ToString()
	{
		return $"{{ Name: {Name}, StatusCode: {StatusCode}, Description: {Description} }}";
	}
}
