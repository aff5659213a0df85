/*
 * Decides, before each resource load in the mail viewer, whether the request is cancelled.
 * Requests matching the forbidden remote content specification are always cancelled silently.
 * Remote image requests are cancelled while remote content is not allowed, and each such
 * cancellation raises RemoteContentBlocked with the request's URL and resource type. Everything
 * else goes to the base handler.
 */
using CefSharp;
using CefSharp.Handler;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Specifications;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Framework;


namespace OfficeSuite.Mail.MailViewer;

public class MailViewerResourceRequestHandler : ResourceRequestHandler
{
    public event EventHandler<RemoteContentBlockedEventArgs> RemoteContentBlocked;

    private readonly ISpecification<IRequest> forbiddenRemoteContentSpecification;
    private readonly ISpecification<IRequest> remoteImageResourceSpec;
    private readonly AtomicBoolean canAccessRemoteContent;

    public MailViewerResourceRequestHandler(IGlobalSettings settings, AtomicBoolean canAccessRemoteContent)
    {
        // Both specifications receive the same three domains: the mail viewer host, the embedded
        // resource domain and the signature domain.
        string[] allowedCrossOriginRemoteContentDomainNames = [
            settings.MailViewerHostName,
            settings.EmbeddedResourceDomain,
            settings.SignatureDomain
        ];
        forbiddenRemoteContentSpecification = new ForbiddenRemoteContentSpecification(allowedCrossOriginRemoteContentDomainNames);
        remoteImageResourceSpec = new RemoteImageSpecification(allowedCrossOriginRemoteContentDomainNames);
        this.canAccessRemoteContent = canAccessRemoteContent;
    }

    protected override CefReturnValue OnBeforeResourceLoad(
        IWebBrowser chromiumWebBrowser,
        IBrowser browser,
        IFrame frame,
        IRequest request,
        IRequestCallback callback)
    {
        var isHandled = false;
        var result = CefReturnValue.Continue;

        // The forbidden check runs first, so a request matching both specifications is cancelled
        // without raising the event.
        if (forbiddenRemoteContentSpecification.IsSatisfiedBy(request))
        {
            isHandled = true;
            result = CefReturnValue.Cancel;
        }
        else if (!canAccessRemoteContent.Value && remoteImageResourceSpec.IsSatisfiedBy(request))
        {
            isHandled = true;
            result = CefReturnValue.Cancel;

            RemoteContentBlocked?.Invoke(
                this,
                new RemoteContentBlockedEventArgs
                {
                    Url = request.Url,
                    ResourceType = request.ResourceType
                });
        }

        if (!isHandled)
        {
            result = base.OnBeforeResourceLoad(chromiumWebBrowser, browser, frame, request, callback);
        }

        return result;
    }
}
