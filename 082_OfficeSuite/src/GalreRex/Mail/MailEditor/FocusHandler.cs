/*
 * Routes Chromium focus events onto the WPF dispatcher, giving the browser host keyboard focus and
 * notifying IFocusable listeners, and never vetoes a focus change.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using GalreRex.Mail.Cef;
using System;
using System.Windows;

namespace GalreRex.Mail.MailEditor {
	class FocusHandler : DefaultFocusHandler {
		CefSharp.WinForms.ChromiumWebBrowser browser;
		public FocusHandler(CefSharp.WinForms.ChromiumWebBrowser browser) : base(browser) {
			this.browser = browser;
		}

		public override void OnGotFocus() {
			Application.Current.Dispatcher.InvokeAsync(() => {
				try {
					if(browser.IsHandleCreated) {
						browser.GetBrowser()?.GetHost()?.SetFocus(true);
					}
				} catch(Exception) { /* Ignored */ }

				if(browser is IFocusable) {
					(browser as IFocusable)?.RaiseGotFocus();
				}
			});
		}

		/// <summary>
		/// Returning false lets CEF accept the focus change from any source.
		/// </summary>
		public override bool OnSetFocus(CefFocusSource source) {
			return false;
		}
	}
}
