/*
 * Treats a request as remote unless its URL host equals one of the local host names, ignoring
 * case.
 */
using CefSharp;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Cef.Specifications;

public class RemoteResourceSpecification : CompositeSpecification<IRequest>
{
    private readonly string[] localResourceHostNames;

	public RemoteResourceSpecification(string[] localResourceHostnames)
    {
	    localResourceHostNames = localResourceHostnames;
    }

    public override bool IsSatisfiedBy(IRequest candidate)
    {
	    bool result = true;

	    try
	    {
		    var url = new Uri(candidate.Url);
		    // An empty list makes every parseable URL remote. A URL that the Uri constructor
		    // rejects also counts as remote, because the exception leaves result true.
		    foreach (var localResourceHostName in localResourceHostNames)
		    {
			    if (string.Equals(url.Host, localResourceHostName, StringComparison.OrdinalIgnoreCase))
			    {
				    result = false;
				    break;
			    }
		    }
	    }
	    catch (Exception)
	    {
		    // Skip any errors 
	    }

	    return result;
    }
}
