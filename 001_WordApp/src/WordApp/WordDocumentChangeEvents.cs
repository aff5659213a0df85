/*
 * Turns change notifications from the Word backend into one .NET event per change type, and queues
 * each raise on the dispatcher given at construction instead of calling handlers on the notifying
 * thread.
 */
using quarefen.wordbe;
using WordApp.Utils;

namespace WordApp;

public class WordDocumentChangeEvents : IWordDocumentChangeListener
{
    public event DocumentChangedDelegate BookmarksChanged;
    public event DocumentChangedDelegate ThemeChanged;
    public event DocumentChangedDelegate StyleChanged;
    public event DocumentChangedDelegate TrackingStateChanged;
    public event DocumentChangedDelegate AuthorsChanged;
    public event DocumentChangedDelegate EditRestrictionChanged;

    private readonly IDispatcher _dispatcher;

    public WordDocumentChangeEvents(IDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    /// <summary>
    /// Change types with no case here are ignored; DocumentEditRestrictionChanged raises
    /// EditRestrictionChanged.
    /// </summary>
    public override void onChange(ChangeType e)
    {
        switch (e)
        {
            case ChangeType.BookmarksChanged:
                RaiseEvent(BookmarksChanged);
                break;
            case ChangeType.ThemeChanged:
                RaiseEvent(ThemeChanged);
                break;
            case ChangeType.StyleChanged:
                RaiseEvent(StyleChanged);
                break;
            case ChangeType.TrackingStateChanged:
                RaiseEvent(TrackingStateChanged);
                break;
            case ChangeType.DocumentEditRestrictionChanged:
                RaiseEvent(EditRestrictionChanged);
                break;
            case ChangeType.AuthorsChanged:
                RaiseEvent(AuthorsChanged);
                break;
        }
    }

    /// <summary>
    /// The delegate is read when onChange runs, so handlers added before the queued call executes
    /// are not invoked; with a null dispatcher nothing is raised.
    /// </summary>
    private void RaiseEvent(DocumentChangedDelegate evt)
    {
        _dispatcher?.BeginInvoke(() => evt?.Invoke());
    }
}
