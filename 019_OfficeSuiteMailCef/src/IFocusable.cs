/*
 * Contract for objects that can raise a got-focus notification on request.
 */
using CefSharp;

namespace OfficeSuite.Mail.Cef
{
    public interface IFocusable
    {
        void RaiseGotFocus();
    }
}
