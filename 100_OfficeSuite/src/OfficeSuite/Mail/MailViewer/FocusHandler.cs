/*
 * Passes CefSharp's request to focus the browser on to a callback supplied by the owning view.
 */
using System;
using CefSharp;
using CefSharp.WinForms.Internals;

namespace OfficeSuite.Mail.MailViewer
{
    internal class FocusHandler : DefaultFocusHandler
    {
        private readonly Func<bool> disableSetFocusCallback;

        public FocusHandler(Func<bool> canSetFocusCallback)
        {
            disableSetFocusCallback = canSetFocusCallback;
        }

        public override bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
        {
            // The callback's value is returned unchanged; for CefSharp's OnSetFocus, true cancels
            // the focus change and false allows it.
            var result = disableSetFocusCallback();
            if (!result)
            {
                return false;
            }

            return true;
        }
    }
}
