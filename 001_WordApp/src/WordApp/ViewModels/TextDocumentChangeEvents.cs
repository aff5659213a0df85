/*
 * Turns the document engine's text-change callbacks into .NET events that are raised through a
 * dispatcher. Insert and delete events are posted for every call. The general "text changed" and
 * "marked as deleted" events are collected as flags, and they are posted at most once each when no
 * notification group is open.
 */
using quarefen.wordbe;
using System.Runtime.CompilerServices;
using WordApp.Utils;

namespace WordApp.ViewModels
{
    public class TextDocumentChangeEvents : ITextDocumentListener
    {
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Nesting depth of start/end group notifications. While it is above zero, CheckRaiseEvents
        /// only leaves the flags set.
        /// </summary>
        private int _inGroup = 0;
        private bool _textChanged = false;
        private bool _textMarkedAsDeleted = false;

        public TextDocumentChangeEvents(IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override void notifyTextAppended()
        {
            SetTextChanged();
        }

        /// <summary>
        /// Table resizes and document clears are received but raise no events.
        /// </summary>
        public override void notifyTableResized(int pos, int length)
        {
        }

        public override void notifyTextInserted(int position, int length)
        {
            SetTextChanged();
            // Posted immediately even inside a group. For start, start, insert, end, end,
            // TextInserted is posted at the insert, and a single TextChanged is posted at the last
            // end.
            _dispatcher?.BeginInvoke(() => { TextInserted?.Invoke(position, length); });
        }

        public override void notifyTextDeleted(int position, int length)
        {
            SetTextChanged();
            _dispatcher?.BeginInvoke(() => { TextDeleted?.Invoke(position, length); });
        }

        /// <summary>
        /// Checks both bits separately, so one style change can set both flags.
        /// </summary>
        public override void notifyTextStyleChanged(int position, int length, int changeFlag, quarefen.wordbe.InvalidateInfo invalidateInfo)
        {
            if ((changeFlag & TextChangesFlags.TRACK_DELETE) != 0)
                SetTextMarkedAsDeleted();
            if ((changeFlag & TextChangesFlags.TEXT_CHANGED) != 0)
                SetTextChanged();
        }

        public override void startGroupNotify(bool calledFromImporter)
        {
            _inGroup++;
        }

        public override void startGroupNotify()
        {
            _inGroup++;
        }

        public override void endGroupNotify()
        {
            _inGroup--;
            CheckRaiseEvents();
        }

        public override void notifyTextDocumentCleared(TextDocumentID textDocId, int textDocIdx)
        {
        }

        public event TextDocumentChangedDelegate TextChanged;
        public event TextDocumentChangedDelegate TextMarkedAsDeleted;
        public event TextInsertedDelegate TextInserted;
        public event TextDeletedDelegate TextDeleted;

        /// <summary>
        /// Each flag is cleared as its event is posted, so later calls do not post it again. If
        /// there is no dispatcher, the flags are still cleared and nothing is raised.
        /// </summary>
        private void CheckRaiseEvents()
        {
            if (_inGroup == 0)
            {
                if (_textChanged)
                {
                    _dispatcher?.BeginInvoke(() => { TextChanged?.Invoke(); });
                    _textChanged = false;
                }
                if (_textMarkedAsDeleted)
                {
                    _dispatcher?.BeginInvoke(() => { TextMarkedAsDeleted?.Invoke(); });
                    _textMarkedAsDeleted = false;
                }
            }
        }

        private void SetTextChanged()
        {
            _textChanged = true;
            CheckRaiseEvents();
        }

        private void SetTextMarkedAsDeleted()
        {
            _textMarkedAsDeleted = true;
            CheckRaiseEvents();
        }
    }
}
