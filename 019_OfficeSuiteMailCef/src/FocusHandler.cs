using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using OfficeSuite.Cef;
using System;

using System.Windows;
using System.Windows.Threading;

namespace OfficeSuite.Mail.Cef;

public class FocusHandler : DefaultFocusHandler
{
	private bool initialFocusOnNavigation;
	private readonly Action gotFocusCallback;

	public FocusHandler(Action gotFocusCallback)
	{
		this.gotFocusCallback = gotFocusCallback;
	}

	public override void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser)
	{
		// There isn't a way of knowing when a CEF browser got focus
		// Since the document is different after reseting content
		// This is used to set the Focus if needed after navigation because setting the focus during navigation
		// doesn't actually work
		Application.Current.Dispatcher.InvokeAsync(() =>
		{
			try
			{
				// The callback runs only when the owner window is active and the WinForms handle
				// exists.
				if (((CefWebBrowser)chromiumWebBrowser)?.IsOwnerWindowActive == true
					&& ((System.Windows.Forms.Control)(ChromiumWebBrowser)chromiumWebBrowser).IsHandleCreated)
				{
					gotFocusCallback();
				}
			}
			catch (Exception)
			{
				// We should probably ignore this one because applying focus is not important enough
				// and it may happen that Winforms HandleCreated is not reported correctly
			}

			// SetFocus problems fix
			(chromiumWebBrowser as IFocusable)?.RaiseGotFocus();
		});

		base.OnGotFocus(chromiumWebBrowser, browser);
	}

	public override bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
	{
		// This is used when the app gets focus and the Cef browser (as the last from the App) gets focus back
		var cefBrowser = ((CefWebBrowser)chromiumWebBrowser);

		// Returning true cancels focus while the owner window is inactive, so it does not steal
		// focus.
		if (!cefBrowser.IsOwnerWindowActive)
		{
			return true;
		}

		if (browser.IsPopup)
		{
			return false;
		}

		bool fromBrowser = source == CefFocusSource.FocusSourceNavigation;
		if (((ChromiumWebBrowser)cefBrowser).ActivateBrowserOnCreation)
		{
			return fromBrowser;
		}

		// The first navigation focus is allowed once; later ones are cancelled.
		if (!initialFocusOnNavigation && fromBrowser)
		{
			initialFocusOnNavigation = true;
			return false;
		}

		return fromBrowser;
	}
}
