/*
 * Matches requests whose CEF resource type is Image, whatever the host or URL.
 */
using CefSharp;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Cef.Specifications;

public class ImageResourceSpecification : CompositeSpecification<IRequest>
{
	public override bool IsSatisfiedBy(IRequest candidate)
	{
		return candidate.ResourceType == ResourceType.Image;
	}
}
