/*
 * Matches requests whose URL begins with "cid", as content-ID references to mail parts do.
 */
using CefSharp;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Cef.Specifications;

public class CidResourceSpecification : CompositeSpecification<IRequest>
{
    public override bool IsSatisfiedBy(IRequest candidate)
    {
        return candidate.Url.StartsWith("cid");
    }
}
