/*
 * Matches requests to hosts outside the given list that are neither cid references nor images. The
 * composite is built once in the constructor.
 */
using CefSharp;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Cef.Specifications;

public class ForbiddenRemoteContentSpecification : CompositeSpecification<IRequest>
{
    private ISpecification<IRequest> composite;

    public ForbiddenRemoteContentSpecification(string[] allowedHostNames)
    {
        composite = new RemoteResourceSpecification(allowedHostNames)
	        .AndNot(new CidResourceSpecification())
	        .AndNot(new ImageResourceSpecification());
    }

    public override bool IsSatisfiedBy(IRequest candidate) => composite.IsSatisfiedBy(candidate);
}
