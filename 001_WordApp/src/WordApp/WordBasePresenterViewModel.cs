using System;
using System.Threading.Tasks;
using DocumentLibrary;
using MiraLor;
using MiraLor.Input;
using WordApp.BaseWordView;
using quarefen.wordbe;

namespace WordApp
{
    /// <summary>
    /// The view model of one text of the engine's document as the engine lays it out: the presentation
    /// (Model, the engine's WBEDocPresentation) and its editor (EditorView), which the document view
    /// model attaches when a document is loaded and drops when it closes, with the editing commands
    /// that act on that editor. The view that shows it (a WordBaseView) draws the editor and hands it
    /// the user's input: as 074's shared text editor does, the presenter is the ITextEditor of the
    /// view's text cursor (104's IMECursor: typed and composed text), and places the cursor, selects,
    /// edits at the keys, copies, cuts and finds through the editor's calls of the same names.
    /// </summary>
    public class WordBasePresenterViewModel : ViewModelBase, ITextEditor, IReplaceControlAdapter
    {
        private WBEDocPresentation model;
        private TextCursorPosition selectionAnchor;
        private ReplaceControlViewModel findReplace;
        private (string text, bool matchCase, bool wholeWords) lastSearch;
        private int searchResultsCount;
        private int currentSearchResult = -1;

        public WordBasePresenterViewModel(WordDocumentViewModel documentViewModel, DocumentEditorTextId documentTextId)
        {
            DocumentViewModel = documentViewModel;
            DocumentTextId = documentTextId;
            DocumentEditorCommands = new WordDocumentEditorCommands(this);
            CurrentParagraphProperties = new DocProperties.ParagraphPropertiesViewModel(this);
            CurrentBulletProperties = new DocProperties.BulletPropertiesViewModel(this);
        }

        /// <summary>Raised after a change of the editor's content or view: the view draws it again.</summary>
        public event EventHandler ViewChanged;

        public WordDocumentViewModel DocumentViewModel { get; }

        public DocumentEditorTextId DocumentTextId { get; }

        /// <summary>The engine's presentation; null while no document is loaded.</summary>
        public WBEDocPresentation Model
        {
            get => model;
            private set => SetProperty(ref model, value);
        }

        /// <summary>The presentation's editor; null while no document is loaded.</summary>
        public EditorView Editor { get; private set; }

        public WordDocumentEditorCommands DocumentEditorCommands { get; }

        /// <summary>The properties of the selection's paragraphs that the editor sets.</summary>
        public DocProperties.ParagraphPropertiesViewModel CurrentParagraphProperties { get; }

        /// <summary>The bullets and numbering of the selection's paragraphs that the bullets and numbering dialogs show and the editor sets.</summary>
        public DocProperties.BulletPropertiesViewModel CurrentBulletProperties { get; }

        /// <summary>The view that shows the presentation (a WordBaseView), set when the view is loaded.</summary>
        public object ActiveView { get; set; }

        internal void Attach(WBEDocPresentation presentation)
        {
            Detach();
            Editor = presentation.getEditorView();
            Model = presentation;
            DocumentEditorCommands.Refresh();
            OnViewChanged();
            OnEditorChanged();
        }

        internal void Detach()
        {
            WBEDocPresentation presentation = Model;
            Editor = null;
            Model = null;
            presentation?.Dispose();
            selectionAnchor = null;
            lastSearch = default;
            searchResultsCount = 0;
            currentSearchResult = -1;
            OnViewChanged();
            OnEditorChanged();
        }

        /// <summary>Runs a change on the editor: the document is then modified and its view drawn again.</summary>
        internal void Change(Action<EditorView> change)
        {
            if (Editor == null)
                return;

            change(Editor);
            DocumentViewModel.IsModified = true;
            DocumentEditorCommands.Refresh();
            OnViewChanged();
        }

        /// <summary>Runs a change of the editor's view only (zoom, page, preview): the view is drawn again.</summary>
        internal void ChangeView(Action<EditorView> change)
        {
            if (Editor == null)
                return;

            change(Editor);
            OnViewChanged();
        }

        protected void OnViewChanged() => ViewChanged?.Invoke(this, EventArgs.Empty);

        private void OnEditorChanged()
        {
            TextChanged?.Invoke();
            CanFindChanged?.Invoke();
            CanReplaceChanged?.Invoke();
        }

        #region Typing and selecting

        /// <summary>The engine's code of the keyboard's input language, in which typed text is inserted (the window's).</summary>
        public int InputLanguageCode { get; set; }

        /// <summary>Text is typed, deleted or cut where the document allows a change (also in a form of a document restricted to filling its forms).</summary>
        public bool CanEditText => Editor != null && DocumentViewModel.CanExecuteCommandWithFlags(CommandTypeFlags.ChangeInFillForms);

        public bool CanCopyText => Editor != null && !Editor.getTextSelection().isEmpty();

        /// <summary>The selection as the text cursor takes it: its start and end in the text; empty with no document.</summary>
        public TextSelection IMETextSelection
        {
            get
            {
                if (Editor == null)
                    return TextSelection.Empty;
                using (TextSelectionRange selection = Editor.getTextSelection())
                    return new TextSelection(selection.getStartCursor().getTextPosition(), selection.getEndCursor().getTextPosition());
            }
        }

        /// <summary>Where the text cursor stands in the view: its left, top and height in pixels.</summary>
        public (double left, double top, double height) TextCursorRect
        {
            get
            {
                using (TextSelectionRange selection = Editor.getTextSelection())
                using (RectF rect = Editor.getCursorRectForPosition(selection.getEndCursor(), true))
                    return (rect.left, rect.top, rect.height());
            }
        }

        /// <summary>
        /// A press at a point of the view (in pixels): one click puts the cursor there (or, extending, selects from
        /// the selection's start to there), two select the word, three the paragraph.
        /// </summary>
        public void PositionCursor(double x, double y, int clickCount, bool extend)
        {
            ChangeView(editor =>
            {
                TextCursorPosition position = PositionAt(editor, x, y);
                if (clickCount == 2)
                    editor.setTextSelection(editor.getWordSelectionRangeForPosition(position));
                else if (clickCount >= 3)
                    editor.setTextSelection(editor.getParagraphSelectionRangeForPosition(position));
                else
                {
                    if (!extend || selectionAnchor == null)
                        selectionAnchor = position;
                    editor.setTextSelection(new TextSelectionRange(selectionAnchor, position));
                }
            });
            DocumentEditorCommands.Refresh();
        }

        /// <summary>A drag from the press: the selection runs from where the press put the cursor to the point.</summary>
        public void ExtendSelection(double x, double y)
        {
            if (selectionAnchor != null)
                ChangeView(editor => editor.setTextSelection(new TextSelectionRange(selectionAnchor, PositionAt(editor, x, y))));
        }

        /// <summary>The arrows, Home and End: the cursor moves, or with extend the selection grows from its anchor.</summary>
        public void MoveCursor(CursorMove move, bool extend)
        {
            ChangeView(editor =>
            {
                if (extend)
                {
                    if (selectionAnchor == null)
                        selectionAnchor = editor.getTextSelection().getStartCursor();
                    TextSelectionRange extended = move switch
                    {
                        CursorMove.Left => editor.getLeftExtendedSelectionByCharacter(selectionAnchor),
                        CursorMove.Right => editor.getRightExtendedSelectionByCharacter(selectionAnchor),
                        CursorMove.Up => editor.getUpperLineExtendedSelection(selectionAnchor),
                        CursorMove.Down => editor.getLowerLineExtendedSelection(selectionAnchor),
                        CursorMove.LineStart => editor.getLeftExtendedSelectionByLine(selectionAnchor),
                        _ => editor.getRightExtendedSelectionByLine(selectionAnchor),
                    };
                    editor.setTextSelection(extended);
                }
                else
                {
                    TextCursorPosition position = move switch
                    {
                        CursorMove.Left => editor.getLeftCursorPosition(),
                        CursorMove.Right => editor.getRightCursorPosition(),
                        CursorMove.Up => editor.mapPositionToAnotherLine(editor.getTextSelection().getStartCursor(), -1),
                        CursorMove.Down => editor.mapPositionToAnotherLine(editor.getTextSelection().getEndCursor(), 1),
                        CursorMove.LineStart => editor.getLeftLineCursorPosition(),
                        _ => editor.getRightLineCursorPosition(),
                    };
                    selectionAnchor = position;
                    editor.setTextSelection(new TextSelectionRange(position, position));
                }
            });
            TextChanged?.Invoke();
            DocumentEditorCommands.Refresh();
        }

        /// <summary>Selects the whole text (Ctrl+A).</summary>
        public void SelectAll()
        {
            ChangeView(editor =>
            {
                selectionAnchor = new TextCursorPosition(0);
                editor.setTextSelection(new TextSelectionRange(selectionAnchor, new TextCursorPosition(editor.getEditedText().Length)));
            });
            TextChanged?.Invoke();
        }

        public void Backspace() => EditText(editor => editor.deleteBackward());

        public void Delete() => EditText(editor => editor.deleteForward());

        /// <summary>Enter: a new paragraph.</summary>
        public void EnterParagraphBreak() => EditText(editor => editor.insertText("\r", InputLanguageCode));

        /// <summary>Shift+Enter: a new line in the paragraph.</summary>
        public void EnterLineBreak() => EditText(editor => editor.insertLineBreak(InputLanguageCode));

        public void Tab() => EditText(editor => editor.insertTab(InputLanguageCode));

        /// <summary>Copies the selection to the system clipboard (the engine writes its formats there).</summary>
        public void CopyText()
        {
            using (TextSelectionRange selection = Editor.getTextSelection())
                Editor.copyText(selection.getStartCursor().getTextPosition(), selection.getEndCursor().getTextPosition());
            DocumentEditorCommands.Refresh();
        }

        /// <summary>Cuts the selection to the system clipboard.</summary>
        public void CutText()
        {
            EditText(editor =>
            {
                using (TextSelectionRange selection = editor.getTextSelection())
                    editor.cutText(selection.getStartCursor().getTextPosition(), selection.getEndCursor().getTextPosition());
            });
        }

        private static TextCursorPosition PositionAt(EditorView editor, double x, double y)
        {
            using (var point = new PointF((float)x, (float)y))
                return editor.getTextPositionFromPoint(point, true);
        }

        /// <summary>An edit at the keys: it runs where text may be edited, and the text cursor reads the text again.</summary>
        private void EditText(Action<EditorView> edit)
        {
            if (!CanEditText)
                return;

            Change(edit);
            selectionAnchor = null;
            TextChanged?.Invoke();
        }

        #endregion

        #region ITextEditor (the text cursor's typed and composed text)

        public event Action TextChanged;
        public event Action CompleteComposition;

        public int MaxTextLoad { get; set; } = 7500;

        public int GetTextLength() => Editor?.getEditedText().Length ?? 0;

        /// <summary>The text from start to end (exclusive).</summary>
        public string GetText(int startTextPosition, int endTextPosition) =>
            Editor == null ? string.Empty : Editor.getEditedText().Substring(startTextPosition, endTextPosition - startTextPosition);

        /// <summary>
        /// A non-empty range is replaced with the text (a composition); otherwise the text is typed at the start, or
        /// at the selection when the start is negative.
        /// </summary>
        public void ReplaceText(int start, int end, string newText, int compositionStart, int compositionEnd)
        {
            EditText(editor =>
            {
                if (start < end && start >= 0)
                {
                    editor.replaceText(start, end, newText, InputLanguageCode);
                }
                else
                {
                    if (start >= 0)
                        editor.setTextSelection(new TextSelectionRange(new TextCursorPosition(start), new TextCursorPosition(start)));
                    if (newText.Length > 0)
                        editor.insertText(newText, InputLanguageCode);
                }
            });
        }

        /// <summary>
        /// The text that the cursor loads: at most MaxTextLoad characters either side of the selection (a longer
        /// selection is taken from its start), as the shared text editor gives it.
        /// </summary>
        public (int startCursorPos, int endCursorPos, string kind) GetCursorLoad(TextSelection selection)
        {
            int start = selection.Start;
            int end = selection.End;
            if (!selection.IsCursor() && MaxTextLoad < selection.End - selection.Start)
                end = start;

            int precedingStart = Math.Max(start - MaxTextLoad, 0);
            int followingEnd = Math.Min(end + MaxTextLoad, GetTextLength());
            return (precedingStart, followingEnd, GetText(precedingStart, followingEnd));
        }

        /// <summary>Asks the cursor to end a composition in progress (before a command changes the text).</summary>
        public void RequestCompleteComposition() => CompleteComposition?.Invoke();

        #endregion

        #region Find and replace

        /// <summary>The find and replace dialog's view model, on this presenter's search.</summary>
        public ReplaceControlViewModel FindReplace => findReplace ??= new ReplaceControlViewModel(this);

        public event CanFindChanged CanFindChanged;
        public event CanReplaceChanged CanReplaceChanged;

        public bool CanFind => Editor != null;

        public bool CanReplace => Editor != null && DocumentViewModel.CanExecuteCommandWithFlags(CommandTypeFlags.ChangeCommand);

        public Task FindNext() => Find(1);

        public Task FindPrev() => Find(-1);

        /// <summary>A search runs at once: there is nothing left to cancel.</summary>
        public void CancelFind()
        {
        }

        /// <summary>Replaces the current result, then goes to the next one.</summary>
        public Task ReplaceNext()
        {
            SearchIfChanged();
            if (currentSearchResult >= 0 && CanReplace)
            {
                int replaced = currentSearchResult;
                Change(editor => editor.replaceSearchResult(replaced, FindReplace.ReplaceText ?? string.Empty));
                lastSearch = default;
                SearchIfChanged();
                currentSearchResult = replaced - 1;
            }
            return Find(1);
        }

        public Task ReplaceAll()
        {
            SearchIfChanged();
            if (searchResultsCount > 0 && CanReplace)
            {
                Change(editor => editor.replaceAllSearchResults(FindReplace.ReplaceText ?? string.Empty));
                lastSearch = default;
                searchResultsCount = 0;
                currentSearchResult = -1;
            }
            return Task.CompletedTask;
        }

        /// <summary>The find dialog closed: the editor's search ends.</summary>
        public void AbortSearch()
        {
            Editor?.clearSearch();
            lastSearch = default;
            searchResultsCount = 0;
            currentSearchResult = -1;
            OnViewChanged();
        }

        /// <summary>Selects the next (or previous) result, wrapping round; the search runs again when its text or options changed.</summary>
        private Task Find(int step)
        {
            SearchIfChanged();
            if (searchResultsCount > 0)
            {
                currentSearchResult = currentSearchResult < 0 && step < 0
                    ? searchResultsCount - 1
                    : (currentSearchResult + step + searchResultsCount) % searchResultsCount;
                ChangeView(editor => editor.selectSearchResult(currentSearchResult));
                selectionAnchor = null;
                TextChanged?.Invoke();
            }
            return Task.CompletedTask;
        }

        private void SearchIfChanged()
        {
            var search = (FindReplace.FindText ?? string.Empty, FindReplace.FlagCaseSensitive, FindReplace.FlagMatchWholeWords);
            if (Editor == null || search.Equals(lastSearch))
                return;

            lastSearch = search;
            searchResultsCount = string.IsNullOrEmpty(search.Item1) ? 0 : Editor.findText(search.Item1, search.Item2, search.Item3);
            currentSearchResult = -1;
        }

        #endregion
    }

    /// <summary>Where an arrow, Home or End moves the text cursor.</summary>
    public enum CursorMove
    {
        Left,
        Right,
        Up,
        Down,
        LineStart,
        LineEnd
    }
}
