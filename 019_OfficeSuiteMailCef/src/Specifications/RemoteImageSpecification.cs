/*
 * Matches image requests to hosts that are not in the given local host list, excluding cid
 * references. The chain remote AND image AND NOT cid is built once, and every check delegates to
 * it.
 */
using CefSharp;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Cef.Specifications;

public class RemoteImageSpecification : CompositeSpecification<IRequest>
{
	private readonly ISpecification<IRequest> composite;

	private readonly CidResourceSpecification cidResourceSpecification = new();

	private readonly ImageResourceSpecification imageResourceSpecification = new();

    public RemoteImageSpecification(string[] localHostNames)
    {
	    composite = new RemoteResourceSpecification(localHostNames)
						.And(new ImageResourceSpecification())
						.AndNot(new CidResourceSpecification());    
    }

    public override bool IsSatisfiedBy(IRequest candidate) => composite.IsSatisfiedBy(candidate);
}
