/*
 * Request handler for the mail viewer browser that decides per navigation whether remote content
 * may load. OnBeforeBrowse copies the browser control's CanAccessRemoteContent into an
 * AtomicBoolean. Every resource request handler this class creates shares that same instance, so
 * later resource requests see the current value. Blocked-content events from those handlers are
 * forwarded through RaiseRemoteContentBlocked.
 */
using CefSharp;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.MailViewer;

public class MailViewerRequestHandler : RequestHandler
{
    /// <summary>
    /// Starts false, so remote content stays blocked until a navigation reports otherwise.
    /// </summary>
    private readonly AtomicBoolean canAccessRemoteContent = new(false);

    public MailViewerRequestHandler(IGlobalSettings settings)
        : base(settings)
    {

    }

    protected override IResourceRequestHandler GetResourceRequestHandler(
        IWebBrowser chromiumWebBrowser,
        IBrowser browser,
        IFrame frame,
        IRequest request,
        bool isNavigation,
        bool isDownload,
        string requestInitiator,
        ref bool disableDefaultHandling)
    {
        // A new handler is created for each request and subscribed to its RemoteContentBlocked
        // event.
        var remoteContentHandler = new MailViewerResourceRequestHandler(settings, canAccessRemoteContent);
        remoteContentHandler.RemoteContentBlocked += ResourceRequestHandler_RemoteContentBlocked;

        return remoteContentHandler;
    }

    private void ResourceRequestHandler_RemoteContentBlocked(object sender, RemoteContentBlockedEventArgs e)
    {
        RaiseRemoteContentBlocked(e);
    }

    protected override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
    {
        if (browserControl is ISecurityPolicy mailViewerWinForms)
        {
            // If the control does not implement ISecurityPolicy, the last stored value (initially
            // false) remains in effect.
            canAccessRemoteContent.SetValue(mailViewerWinForms.CanAccessRemoteContent);
        }

        return base.OnBeforeBrowse(browserControl, browser, frame, request, userGesture, isRedirect);
    }
}
