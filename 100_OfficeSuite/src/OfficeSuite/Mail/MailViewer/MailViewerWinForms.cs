/*
 * WinForms Chromium browser for the mail viewer that exposes whether remote content may load. The
 * request handler reads CanAccessRemoteContent through ISecurityPolicy before each navigation.
 */
using CefSharp;
using OfficeSuite.Cef;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Framework;

using System.ComponentModel;
namespace OfficeSuite.Mail.MailViewer;

public class MailViewerWinForms : CefWebBrowser, ISecurityPolicy
{
    private AtomicBoolean canAccessRemoteContent = new AtomicBoolean(false);

    public MailViewerWinForms(IRequestContext requestContext)
        : base(string.Empty, requestContext)
    {
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool CanAccessRemoteContent
    {
        get => canAccessRemoteContent.Value;
        // CompareAndSet changes the flag only when it holds the opposite value. Setting the
        // current value is a no-op.
        internal set
        {
            canAccessRemoteContent.CompareAndSet(!value, value);
        }
    }
}
