/*
 * Holds immutable data for the browser menu's bindings: the layout type, the click parameters and
 * the owner element (Context). IsMail and IsCalendar are derived from the layout type for use in
 * visibility bindings.
 */
using OfficeSuite.Mail.Cef;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Controls.Browser;

public class BrowserContextMenuViewModel(BrowserLayoutType browserLayoutType, ContextMenuParams contextMenuParams, object? context)
    : BindableBase
{
    public BrowserLayoutType BrowserLayoutType { get; } = browserLayoutType;
    public ContextMenuParams Params { get; } = contextMenuParams;
    public object? Context { get; } = context;
    public bool IsMail => BrowserLayoutType == BrowserLayoutType.Mail;
    public bool IsCalendar => BrowserLayoutType == BrowserLayoutType.Calendar;
}
