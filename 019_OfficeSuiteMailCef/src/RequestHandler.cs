/*
 * CefSharp request handler that lets the main frame stay on the app's own editor and viewer pages.
 * It reports other main-frame navigations to the hosting CefWebBrowser and opens web and mail
 * links from tab requests in the system shell. Calls into the browser control are marshalled to
 * the UI thread.
 */
using System.Diagnostics;
using CefSharp;
using CefSharp.Handler;
using OfficeSuite.Cef;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Mail.Cef;

public class RequestHandler(IGlobalSettings settings) : CefSharp.Handler.RequestHandler
{
	protected readonly IGlobalSettings settings = settings;

	public event EventHandler<RemoteContentBlockedEventArgs> RemoteContentBlocked;

	protected override void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
	{
		base.OnRenderProcessTerminated(browserControl, browser, status);

		// Only a CefWebBrowser host is told about the terminated render process; other IWebBrowser
		// implementations get just the base handling.
		if (browserControl is CefWebBrowser webBrowser)
		{
			webBrowser.InvokeOnUiThreadIfRequired(() =>
			{
				webBrowser.OnRenderProcessTerminated(status);
			});
		}
	}

	protected override bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
	{
		try
		{
			if (IsExternalWebUrl(targetUrl))
			{
				Process.Start(new ProcessStartInfo { FileName = targetUrl, UseShellExecute = true });
			}
		}
		catch (Exception)
		{
			// There was an error during executing of external application (could be ignored becasue this scenario just start a third party application)
		}

		// Always returns true, which CefSharp treats as cancelling the open inside the browser,
		// whether or not a shell launch happened.
		return true;
	}

	protected override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
	{
		// The method returns the negation of this flag. Main-frame requests to the editor URLs or
		// the viewer host return false and proceed. Other main-frame URLs return true, which
		// CefSharp treats as cancel, after the shell-transformed URL goes to OnUrlChanging.
		// Non-main or null frames also return true. A URL that the Uri constructor rejects keeps
		// the flag true, so the method returns false.
		var shouldCancel = true;

		if (frame != null && frame.IsMain)
		{
			try
			{
				var newUri = new Uri(request.Url);
				if (!request.Url.StartsWith(settings.MailEditorUrl) && !newUri.Host.StartsWith(settings.MailViewerHostName) && !request.Url.StartsWith(settings.SignatureEditorUrl) && !request.Url.StartsWith(settings.EventEditorUrl))
				{
					shouldCancel = false;
					var fixedUrl = ShellUrlTransformer.Transform(request.Url);
					NotifyUrlIsChanging(fixedUrl, browserControl);
				}
			}
			catch
			{
			}
		}
		else
		{
			shouldCancel = false;
		}

		return !shouldCancel;
	}

	private static bool IsExternalWebUrl(string url)
	{
		// Only absolute http, https and mailto URLs count; a relative or file URL is never
		// launched.
		return Uri.TryCreate(url, UriKind.Absolute, out var uri)
			&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto);
	}

	private void NotifyUrlIsChanging(string url, IWebBrowser browserControl)
	{
		if (browserControl is CefWebBrowser webBrowser)
		{
			webBrowser.InvokeOnUiThreadIfRequired(() =>
			{
				webBrowser.OnUrlChanging(url);
			});
		}
	}

	protected void RaiseRemoteContentBlocked(RemoteContentBlockedEventArgs eventArgs)
	{
		RemoteContentBlocked?.Invoke(this, eventArgs);
	}
}
