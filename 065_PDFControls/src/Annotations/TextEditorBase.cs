/*
 * A WPF canvas that works as a text editor over an ITextPresenter. It keeps two content offsets,
 * the caret and the anchor, and draws a caret line and a selection path from them. Keyboard
 * commands, mouse clicks and drags, stylus taps and touch handle drags all become edits or caret
 * moves. Each edit or move goes through presenter calls such as Replace, GetLineNumber or
 * ContentOffset. UpdateSelection then redraws from the offsets, and OnCaretPositionChanged raises
 * CaretPositionChanged. Most handlers use TextPresenter without a null check, so SetContent must
 * run first; when a presenter call throws, the editor resets both offsets to zero.
 */
using PDF;
using PDF.Controls.Editing;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Media;
using System.Collections.Generic;

namespace PDF.Controls.Annotations {
	using Point = System.Windows.Point;
	public class TextEditorBase : Canvas {
		/// <summary>
		/// Drawn between the two points the presenter returns for the caret offset; UpdateSelection
		/// sets its endpoints on every redraw.
		/// </summary>
		private Line mCaret;
		/// <summary>
		/// Moving end of the selection; the selection is always the range between the smaller and
		/// the larger of this and mAnchorOffset.
		/// </summary>
		private int mCaretOffset;
		/// <summary>
		/// Created when keyboard focus arrives and removed when it leaves, so the blink only runs
		/// while focused.
		/// </summary>
		private Storyboard mCaretStoryboard;
		/// <summary>
		/// Passed with the caret offset to GetLineNumber and GetCaretPosition, so one offset can
		/// resolve to either of two lines. TryMoveCaret clears it, word and paragraph selection set
		/// it, and the presenter's offset lookups write it directly.
		/// </summary>
		private bool mLeaveCaretAtLineEnd = true;
		/// <summary>
		/// Fixed end of the selection; equal to mCaretOffset when nothing is selected.
		/// </summary>
		private int mAnchorOffset;
		private Path Selection { get; set; }
		public bool IsMultiline { get; set; }
		public bool IsReadOnly { get; set; }
		protected ITextPresenter TextPresenter { get; private set; }
		public AnnotationView AnnotationView { get; private set; }
		/// <summary>
		/// Turns successive stylus taps into a position and a click count for TrySelectText.
		/// </summary>
		private MultiTapDetector mMultiTapDetector;
		/// <summary>
		/// True while a single left click drags a selection with the mouse captured; losing capture
		/// clears it.
		/// </summary>
		private bool mSelecting;
		/// <summary>
		/// Only when this is true and the editor has focus does UpdateSelection show the touch
		/// handles; keyboard moves and edits set it false.
		/// </summary>
		private bool TextHandlesShown;
		/// <summary>
		/// Set when a handle is pressed: if a selection existed, dragging keeps the anchor;
		/// otherwise the anchor follows the caret, so a lone caret handle just moves the caret.
		/// </summary>
		private bool DragStartedWithSelection;

		public TextEditorBase() {
			// Needed so the canvas can take keyboard focus and receive OnTextInput and the key
			// bindings below.
			Focusable = true;
			IsMultiline = true;
			// A transparent brush, unlike a null background, makes empty parts of the canvas
			// hit-testable, so clicks there reach the mouse handlers.
			Background = new SolidColorBrush(Colors.Transparent);
			Cursor = Cursors.Text;
			ClipToBounds = true;
			IsManipulationEnabled = true;

			mMultiTapDetector = new MultiTapDetector(this);
			mCaret = new Line();
			mCaret.StrokeThickness = 1;
			mCaret.Stroke = new SolidColorBrush(Colors.DarkBlue);
			mCaret.Visibility = Visibility.Collapsed;
			// The caret is added before the selection path, so the highlight is drawn over the
			// caret line.
			Children.Add(mCaret);
			Selection = new Path();
			Selection.Fill = new SolidColorBrush(PdfColors.SelectionColor);
			Children.Add(Selection);

			// Set up key bindings.
			InputBindings.Add(new InputBinding(EditingCommands.Backspace, new KeyGesture(Key.Back)));

			InputBindings.Add(new InputBinding(EditingCommands.MoveLeftByCharacter, new KeyGesture(Key.Left)));
			InputBindings.Add(new InputBinding(EditingCommands.MoveRightByCharacter, new KeyGesture(Key.Right)));
			InputBindings.Add(new InputBinding(EditingCommands.MoveDownByLine, new KeyGesture(Key.Down)));
			InputBindings.Add(new InputBinding(EditingCommands.MoveUpByLine, new KeyGesture(Key.Up)));

			InputBindings.Add(new InputBinding(EditingCommands.EnterLineBreak, new KeyGesture(Key.Enter)));

			InputBindings.Add(new InputBinding(EditingCommands.MoveToDocumentStart, new KeyGesture(Key.Home, ModifierKeys.Control)));
			InputBindings.Add(new InputBinding(EditingCommands.MoveToDocumentEnd, new KeyGesture(Key.End, ModifierKeys.Control)));

			InputBindings.Add(new InputBinding(EditingCommands.SelectToDocumentStart, new KeyGesture(Key.Home, ModifierKeys.Control | ModifierKeys.Shift)));
			InputBindings.Add(new InputBinding(EditingCommands.SelectToDocumentEnd, new KeyGesture(Key.End, ModifierKeys.Control | ModifierKeys.Shift)));

			InputBindings.Add(new InputBinding(EditingCommands.MoveToLineStart, new KeyGesture(Key.Home)));
			InputBindings.Add(new InputBinding(EditingCommands.MoveToLineEnd, new KeyGesture(Key.End)));

			InputBindings.Add(new InputBinding(EditingCommands.SelectToLineStart, new KeyGesture(Key.Home, ModifierKeys.Shift)));
			InputBindings.Add(new InputBinding(EditingCommands.SelectToLineEnd, new KeyGesture(Key.End, ModifierKeys.Shift)));

			InputBindings.Add(new InputBinding(EditingCommands.Delete, new KeyGesture(Key.Delete)));

			InputBindings.Add(new InputBinding(EditingCommands.SelectLeftByWord, new KeyGesture(Key.Left, ModifierKeys.Shift | ModifierKeys.Control)));
			InputBindings.Add(new InputBinding(EditingCommands.SelectRightByWord, new KeyGesture(Key.Right, ModifierKeys.Shift | ModifierKeys.Control)));

			InputBindings.Add(new InputBinding(EditingCommands.MoveLeftByWord, new KeyGesture(Key.Left, ModifierKeys.Control)));
			InputBindings.Add(new InputBinding(EditingCommands.MoveRightByWord, new KeyGesture(Key.Right, ModifierKeys.Control)));

			// Ctrl+Shift+V pastes the clipboard's plain text even when HTML is also available.
			InputBindings.Add(new InputBinding(PastePlainTextCommand, new KeyGesture(Key.V, ModifierKeys.Shift | ModifierKeys.Control)));

			// Define CommandBindings to complement the InputBindings.
			CommandBindings.Add(new CommandBinding(EditingCommands.Backspace, OnBackspace));
			CommandBindings.Add(new CommandBinding(EditingCommands.Delete, OnDelete));

			CommandBindings.Add(new CommandBinding(EditingCommands.MoveLeftByCharacter, OnMoveLeft));
			CommandBindings.Add(new CommandBinding(EditingCommands.MoveRightByCharacter, OnMoveRight));
			CommandBindings.Add(new CommandBinding(EditingCommands.MoveDownByLine, OnMoveDown));
			CommandBindings.Add(new CommandBinding(EditingCommands.MoveUpByLine, OnMoveUp));

			CommandBindings.Add(new CommandBinding(EditingCommands.EnterLineBreak, OnLineBreak));

			CommandBindings.Add(new CommandBinding(EditingCommands.MoveToDocumentEnd, OnMoveToEnd));
			CommandBindings.Add(new CommandBinding(EditingCommands.MoveToDocumentStart, OnMoveToStart));

			CommandBindings.Add(new CommandBinding(EditingCommands.SelectToDocumentEnd, OnExpandSelectionToEnd));
			CommandBindings.Add(new CommandBinding(EditingCommands.SelectToDocumentStart, OnExpandSelectionToStart));

			CommandBindings.Add(new CommandBinding(EditingCommands.MoveToLineEnd, OnMoveToLineEnd));
			CommandBindings.Add(new CommandBinding(EditingCommands.MoveToLineStart, OnMoveToLineStart));

			CommandBindings.Add(new CommandBinding(EditingCommands.SelectToLineStart, OnSelectToLineStart));
			CommandBindings.Add(new CommandBinding(EditingCommands.SelectToLineEnd, OnSelectToLineEnd));

			CommandBindings.Add(new CommandBinding(EditingCommands.SelectLeftByWord, OnSelectLeftByWord));
			CommandBindings.Add(new CommandBinding(EditingCommands.SelectRightByWord, OnSelectRightByWord));
			CommandBindings.Add(new CommandBinding(EditingCommands.MoveLeftByWord, OnMoveLeftByWord));
			CommandBindings.Add(new CommandBinding(EditingCommands.MoveRightByWord, OnMoveRightByWord));

			// No InputBindings are added for these; they rely on the ComponentCommands' default
			// Shift+arrow gestures.
			CommandBindings.Add(new CommandBinding(ComponentCommands.ExtendSelectionDown, OnExpandSelectionDown));
			CommandBindings.Add(new CommandBinding(ComponentCommands.ExtendSelectionUp, OnExpandSelectionUp));
			CommandBindings.Add(new CommandBinding(ComponentCommands.ExtendSelectionLeft, OnExpandSelectionLeft));
			CommandBindings.Add(new CommandBinding(ComponentCommands.ExtendSelectionRight, OnExpandSelectionRight));

			// The can-execute handlers below disable paste, cut and copy according to IsReadOnly,
			// the clipboard contents and whether a selection exists.
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste, OnCanExecutePaste));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopy, OnCanExecuteCopy));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnCut, OnCanExecuteCut));

			CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, OnSelectAll));

			CommandBindings.Add(new CommandBinding(PastePlainTextCommand, OnPastePlainText, OnCanExecutePlainTextPaste));

			// Handle handlers are registered on load and removed on unload, so
			// TextSelectionManager only calls back while the editor is in the tree.
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		public void SetContent(AnnotationView annotationView, ITextPresenter textPresenter) {
			AnnotationView = annotationView;
			TextPresenter = textPresenter;
			// Collapses the selection at offset 0 and draws the caret for the new presenter.
			TryMoveCaret(0, false);
		}

		/// <summary>
		/// The anchor goes to 0 and the caret to the content end while keeping the anchor; with 12
		/// characters the selection becomes 0..12.
		/// </summary>
		private void OnSelectAll(object sender, ExecutedRoutedEventArgs e) {
			mAnchorOffset = 0;
			TryMoveCaret(TextPresenter.ContentLength, true);
			e.Handled = true;
		}

		/// <summary>
		/// Removes only the drawing; the offsets stay, so a later UpdateSelection draws the same
		/// selection again.
		/// </summary>
		internal void ClearSelection() {
			TextSelectionManager.HideTextHandles();
			Selection.Data = null;
		}

		/// <summary>
		/// Puts the selected range on the clipboard as both Unicode text and HTML. For example,
		/// caret 8 and anchor 3 extract 5 characters from offset 3.
		/// </summary>
		private void OnCopy(object sender, ExecutedRoutedEventArgs e) {
			var start = Math.Min(CaretOffset, AnchorOffset);
			var end = Math.Max(CaretOffset, AnchorOffset);

			var dataObject = new DataObject();
			var text = TextPresenter.ExtractText(start, end - start);
			dataObject.SetData(DataFormats.UnicodeText, text);

			text = TextPresenter.ExtractClipboardHtml(start, end - start);
			dataObject.SetData(DataFormats.Html, text);
			ClipboardSafe.SetDataObject(dataObject, true);
			e.Handled = true;
		}

		private void OnCut(object sender, ExecutedRoutedEventArgs e) {
			OnCopy(sender, e);
			// Deletes the copied range; the result is a collapsed caret where the selection began.
			ReplaceSelection("");
		}
		private void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = CaretOffset != AnchorOffset;
		}
		private void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = !IsReadOnly && CaretOffset != AnchorOffset;
		}
		private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = !IsReadOnly && (ClipboardSafe.ContainsText() || ClipboardSafe.ContainsData(DataFormats.Html));
		}
		private void OnCanExecutePlainTextPaste(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = !IsReadOnly && ClipboardSafe.ContainsText();
		}
		private void OnPaste(object sender, ExecutedRoutedEventArgs e) {
			Paste();
			e.Handled = true;
		}
		private void OnPastePlainText(object sender, ExecutedRoutedEventArgs e) {
			PastePlainText();
		}
		/// <summary>
		/// When the presenter supports rich text, the clipboard HTML is parsed first. Any parse
		/// failure leaves element null and falls through to the plain-text paste at the end.
		/// </summary>
		public void Paste() {
			if (TextPresenter.SupportsRichText) {
				RichTextElement element = null;
				try {
					element = RichTextElement.FromHtml(ClipboardUtils.ExtractHtmlFromClipboardData(ClipboardSafe.GetText(TextDataFormat.Html)));
				} catch { }
				if (element != null) {
					// The clipboard holds rich text. Try to paste it, complete with formatting.
					if (IsReadOnly) {
						SystemSounds.Asterisk.Play();
						return;
					}
					// Room left once the selection is removed, e.g. MaxLength 4000, content 3990
					// and selection 5 give 15 characters.
					var charCapacity = MaxLength - (TextPresenter.ContentLength - SelectionLength);
					if (charCapacity <= 0) {
						SystemSounds.Asterisk.Play();
						return;
					}
					try {
						// The presenter receives the capacity and returns the offset after the
						// inserted content; caret and anchor both move there, collapsing the
						// selection.
						mAnchorOffset = mCaretOffset = TextPresenter.Replace(SelectionStart, SelectionLength, element, charCapacity);
					} catch {
						// We've failed to paste the rich text. Recover and reset the selection.
						TextPresenter.Recover();
						ResetSelection();
						return;
					}
					TextHandlesShown = false;
					UpdateSelection();
					OnCaretPositionChanged(true);
					return;
				}
			}
			// Reached when rich text is unsupported or no HTML could be parsed.
			PastePlainText();
		}
		public void PastePlainText() {
			// External text paste, or there was no content on the clipboard in a rich format. 
			// Paste the plain text into the document, replacing selected text, keeping the current formatting.
			var pastedText = ClipboardSafe.GetText();
			// Empty or missing clipboard text leaves the document and selection unchanged.
			if (string.IsNullOrEmpty(pastedText)) {
				return;
			}
			ReplaceSelection(pastedText);
		}
		/// <summary>
		/// False while read-only or before SetContent has supplied a presenter.
		/// </summary>
		public bool CanUndo {
			get {
				if (IsReadOnly) {
					return false;
				}
				return TextPresenter?.CanUndo ?? false;
			}
		}
		public bool CanRedo {
			get {
				if (IsReadOnly) {
					return false;
				}
				return TextPresenter?.CanRedo ?? false;
			}
		}
		public void Undo() {
			if (IsReadOnly) {
				SystemSounds.Asterisk.Play();
				return;
			}
			// The presenter returns a start offset and a length. The selection is set to cover
			// that range, e.g. 4 and 3 give anchor 4 and caret 7.
			var anchorOffset = TextPresenter.Undo(out var length);
			mAnchorOffset = anchorOffset;
			mCaretOffset = anchorOffset + length;
			TextHandlesShown = false;
			UpdateSelection();
			OnCaretPositionChanged(true);
		}
		public void Redo() {
			if (IsReadOnly) {
				SystemSounds.Asterisk.Play();
				return;
			}
			// Same handling as Undo, using the range the presenter reports for the redo.
			var anchorOffset = TextPresenter.Redo(out var length);
			mAnchorOffset = anchorOffset;
			mCaretOffset = anchorOffset + length;
			TextHandlesShown = false;
			UpdateSelection();
			OnCaretPositionChanged(true);
		}

		public event EventHandler<CaretPositionChangedEventArgs> CaretPositionChanged;
		public int CaretOffset {
			get { return mCaretOffset; }
		}
		public int AnchorOffset {
			get { return mAnchorOffset; }
		}
		public int SelectionStart {
			get { return Math.Min(CaretOffset, AnchorOffset); }
		}
		public int SelectionEnd {
			get { return Math.Max(CaretOffset, AnchorOffset); }
		}
		public int SelectionLength {
			get { return SelectionEnd - SelectionStart; }
		}

		public int MaxLength {
			// The limit never exceeds 4000, whatever the presenter allows.
			get { return Math.Min(4000, TextPresenter.MaxLength); }
		}

		public void ReplaceSelection(string replacement) {
			Replace(replacement, CaretOffset, AnchorOffset);
		}
		/// <summary>
		/// Single path for text edits, used by typing, paste, cut, Backspace and Delete. The range
		/// between the two offsets is replaced, and both offsets collapse to the offset the
		/// presenter returns. A failure makes the presenter recover and resets the selection to 0.
		/// </summary>
		public void Replace(string replacement, int caretOffset, int anchorOffset) {
			if (IsReadOnly) {
				SystemSounds.Asterisk.Play();
				return;
			}
			var selStart = Math.Min(caretOffset, anchorOffset);
			var selEnd = Math.Max(caretOffset, anchorOffset);
			// Capacity counts the selected characters as freed. For example, MaxLength 4000,
			// content 3998 and no selection give 2, so typing "abc" is cut to "ab".
			var charCapacity = MaxLength - TextPresenter.ContentLength + (selEnd - selStart);
			// A nonempty replacement with no room only sounds a beep, but an empty replacement
			// always proceeds, so deletions still work at the limit.
			if (charCapacity <= 0 && replacement.Length > 0) {
				SystemSounds.Asterisk.Play();
				return;
			}
			// Truncation only happens here when capacity is at least 1, because zero or less
			// already returned above.
			if (replacement.Length > 0 && replacement.Length + TextPresenter.ContentLength - (selEnd - selStart) > MaxLength) {
				// Attempting to paste more text than available capacity. Limit the text to as much as there's room for (which will be at least 1 char).
				replacement = replacement.Substring(0, charCapacity);
			}
			try {
				// The presenter may veto the edit; the user then hears a beep and nothing changes.
				if (!TextPresenter.CanReplace(selStart, selEnd - selStart, replacement)) {
					SystemSounds.Asterisk.Play();
					return;
				}
				mAnchorOffset = mCaretOffset = TextPresenter.Replace(selStart, selEnd - selStart, replacement);
				TextHandlesShown = false;
				UpdateSelection();
				OnCaretPositionChanged(true);
			} catch (Exception) {
				TextPresenter.Recover();
				ResetSelection();
			}
		}

		/// <summary>
		/// With no selection, the range widens one character to the left, e.g. caret 5 becomes
		/// Replace("", 4, 5). With a selection, the selection is deleted. At offset 0 with nothing
		/// selected, nothing happens.
		/// </summary>
		private void OnBackspace(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			var caretOffset = CaretOffset;
			if (caretOffset == AnchorOffset) {
				if (caretOffset == 0) {
					return;
				}
				caretOffset--;
			}
			Replace("", caretOffset, AnchorOffset);
		}
		/// <summary>
		/// Mirror of Backspace: widens one character to the right and does nothing at the content
		/// end.
		/// </summary>
		private void OnDelete(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			var caretOffset = CaretOffset;
			if (caretOffset == AnchorOffset) {
				if (CaretOffset == TextPresenter.ContentLength) {
					return;
				}
				caretOffset++;
			}
			Replace("", caretOffset, AnchorOffset);
		}
		/// <summary>
		/// In single-line mode the event stays unhandled, so Enter can route on to other handlers.
		/// </summary>
		protected virtual void OnLineBreak(object sender, ExecutedRoutedEventArgs e) {
			if (IsMultiline) {
				e.Handled = true;
				ReplaceSelection("\n");
			}
		}
		protected override void OnTextInput(TextCompositionEventArgs e) {
			e.Handled = true;
			// Typed text replaces the selection; the event is marked handled even when the editor
			// is read-only.
			ReplaceSelection(e.Text);
		}
		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnGotKeyboardFocus(e);
			mCaret.Visibility = Visibility.Visible;
			mCaret.Opacity = 1;
			// The blink storyboard is rebuilt for each focus, and the caret starts fully opaque.
			mCaretStoryboard = TextBlockEditor.CreateCaretStorybord(mCaret);
			mCaretStoryboard?.Begin();
		}
		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnLostKeyboardFocus(e);
			mCaret.Visibility = Visibility.Collapsed;
			mCaretStoryboard?.Remove();
			mCaretStoryboard = null;
		}

		/// <summary>
		/// Collapses any selection to one character left of the caret, not to the selection start.
		/// </summary>
		private void OnMoveLeft(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == 0) {
				return;
			}
			TryMoveCaret(CaretOffset - 1, false);
		}
		private void OnMoveToStart(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == 0) {
				return;
			}
			TryMoveCaret(0, false);
		}
		private void OnExpandSelectionToStart(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == 0) {
				return;
			}
			TryMoveCaret(0, true);
		}
		private void OnMoveToEnd(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == TextPresenter.ContentLength) {
				return;
			}
			TryMoveCaret(TextPresenter.ContentLength, false);
		}
		/// <summary>
		/// Only the document end is checked here; MoveToLineBoundary works out the current line's
		/// end itself.
		/// </summary>
		private void OnMoveToLineEnd(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == TextPresenter.ContentLength) {
				return;
			}
			MoveToLineEnd(false);
		}
		private void OnMoveToLineStart(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == 0) {
				return;
			}
			MoveToLineStart(false);
		}
		private void OnSelectToLineEnd(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == TextPresenter.ContentLength) {
				return;
			}
			MoveToLineEnd(true);
		}
		private void OnSelectToLineStart(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == 0) {
				return;
			}
			MoveToLineStart(true);
		}
		private void MoveToLineEnd(bool keepAnchorOffset) {
			MoveToLineBoundary(true, keepAnchorOffset);
		}
		private void MoveToLineStart(bool keepAnchorOffset) {
			MoveToLineBoundary(false, keepAnchorOffset);
		}
		/// <summary>
		/// Finds the caret's line, moves to its start, and for a line end adds the line length. The
		/// line-end flag is then set to match the boundary, so later line and caret lookups at this
		/// offset use the same line.
		/// </summary>
		private void MoveToLineBoundary(bool lineEnd, bool keepAnchorOffset) {
			try {
				var lineNo = TextPresenter.GetLineNumber(CaretOffset, mLeaveCaretAtLineEnd);
				mCaretOffset = TextPresenter.GetLineStart(lineNo);
				if (lineEnd) {
					mCaretOffset += TextPresenter.GetLineLength(lineNo);
				}
				if (!keepAnchorOffset) {
					// Without keepAnchorOffset the selection collapses at the boundary; with it,
					// the range from the anchor grows or shrinks.
					mAnchorOffset = mCaretOffset;
				}
				mLeaveCaretAtLineEnd = lineEnd;
				TextHandlesShown = false;
				UpdateSelection();
				OnCaretPositionChanged(true);
			} catch (Exception) {
				ResetSelection();
			}
		}
		private void OnExpandSelectionToEnd(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == TextPresenter.ContentLength) {
				return;
			}
			TryMoveCaret(TextPresenter.ContentLength, true);
		}
		private void OnExpandSelectionLeft(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset == 0) {
				return;
			}
			TryMoveCaret(CaretOffset - 1, true);
		}
		private void OnMoveRight(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset >= TextPresenter.ContentLength) {
				return;
			}
			TryMoveCaret(CaretOffset + 1, false);
		}
		private void OnExpandSelectionRight(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			if (CaretOffset >= TextPresenter.ContentLength) {
				return;
			}
			TryMoveCaret(CaretOffset + 1, true);
		}
		private void OnMoveDown(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			TryMoveDown(false);
		}
		private void OnExpandSelectionDown(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			TryMoveDown(true);
		}
		/// <summary>
		/// Below the last line, the caret's midpoint is mapped onto the next line so the horizontal
		/// position is kept. On the last line, the caret jumps to the content end instead. It
		/// returns false without redrawing if it is already there or a presenter call fails.
		/// </summary>
		private bool TryMoveDown(bool keepAnchorPosition) {
			try {
				int lineNo = TextPresenter.GetLineNumber(CaretOffset, mLeaveCaretAtLineEnd);
				// The last line number is found by asking for the line of the content end, with
				// the line-end flag set.
				if (lineNo < TextPresenter.GetLineNumber(TextPresenter.ContentLength, true)) {
					lineNo++;
					var x = (mCaret.X1 + mCaret.X2) / 2;
					var y = (mCaret.Y1 + mCaret.Y2) / 2;
					// The presenter also writes the line-end flag for the offset it picks.
					mCaretOffset = TextPresenter.ContentOffset(new Point(x, y), this, lineNo, out mLeaveCaretAtLineEnd);
				} else {
					if (mCaretOffset == TextPresenter.ContentLength) {
						return false;
					}
					mCaretOffset = TextPresenter.ContentLength;
				}
				if (!keepAnchorPosition) {
					mAnchorOffset = CaretOffset;
				}
				TextHandlesShown = false;
				UpdateSelection();
				OnCaretPositionChanged(true);
			} catch (Exception) {
				ResetSelection();
				return false;
			}
			return true;
		}
		private void OnMoveUp(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			TryMoveUp(false);
		}
		private void OnExpandSelectionUp(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			TryMoveUp(true);
		}
		private bool TryMoveUp(bool keepAnchorPosition) {
			try {
				int lineNo = TextPresenter.GetLineNumber(CaretOffset, mLeaveCaretAtLineEnd);
				if (lineNo == 0) {
					if (mCaretOffset == 0) {
						return false;
					}
					mCaretOffset = 0;
				} else {
					lineNo--;
					var x = (mCaret.X1 + mCaret.X2) / 2;
					var y = (mCaret.Y1 + mCaret.Y2) / 2;
					mCaretOffset = TextPresenter.ContentOffset(new Point(x, y), this, lineNo, out mLeaveCaretAtLineEnd);
				}
				if (!keepAnchorPosition) {
					mAnchorOffset = mCaretOffset;
				}
				TextHandlesShown = false;
				UpdateSelection();
				OnCaretPositionChanged(true);
			} catch (Exception) {
				ResetSelection();
				return false;
			}
			return true;
		}
		/// <summary>
		/// Public wrapper that turns any exception from the redraw into a reset selection and a
		/// false result.
		/// </summary>
		public bool TryUpdateSelection() {
			try {
				UpdateSelection();
			} catch (Exception) {
				ResetSelection();
				return false;
			}
			return true;
		}
		/// <summary>
		/// Redraws the caret, selection and handles from the current offsets only, without changing
		/// them. Without a presenter it does nothing.
		/// </summary>
		public void UpdateSelection() {
			if (TextPresenter == null) {
				return;
			}
			Point pt0, pt1;
			TextPresenter.GetCaretPosition(CaretOffset, this, mLeaveCaretAtLineEnd, out pt0, out pt1);
			mCaret.X1 = pt0.X;
			mCaret.Y1 = pt0.Y;
			mCaret.X2 = pt1.X;
			mCaret.Y2 = pt1.Y;
			// Hidden rather than Collapsed, and shown again only while focus is within, so the
			// caret keeps its endpoints for later moves.
			mCaret.Visibility = Visibility.Hidden;
			if (IsKeyboardFocusWithin) {
				mCaret.Visibility = Visibility.Visible;
			}
			var selStart = Math.Min(CaretOffset, AnchorOffset);
			var selEnd = Math.Max(CaretOffset, AnchorOffset);
			// The presenter supplies one figure per highlighted box for the selected range; null
			// means nothing to highlight.
			PathFigureCollection boxes = TextPresenter.GetTextBoxes(selStart, selEnd - selStart, this);
			if (boxes != null) {
				Selection.Data = new PathGeometry(boxes);
			} else {
				Selection.Data = null;
			}
			if (TextHandlesShown && IsFocused) {
				// The second handle always follows the caret, and the first follows the anchor.
				// OnTextHandlePress relies on this ordering.
				TextSelectionManager.SetSecondHandlePosition(this, pt0, pt1);
				if (AnchorOffset == CaretOffset) {
					TextSelectionManager.HideFirstHandle();
				} else {
					// The anchor's position is always asked with the line-end flag false.
					TextPresenter.GetCaretPosition(AnchorOffset, this, false, out pt0, out pt1);
					TextSelectionManager.SetFirstHandlePosition(this, pt0, pt1);
				}
			} else {
				TextSelectionManager.HideTextHandles();
			}
		}
		/// <summary>
		/// Focuses the editor first. Shift+click moves only the caret and keeps the anchor, which
		/// extends the selection. Otherwise one click places the caret and starts a mouse-captured
		/// drag, two select a word, and three select a paragraph.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			if (!IsKeyboardFocusWithin) {
				e.Handled = Focus();
			}
			if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
				e.Handled = true;
				TrySelectText(e.GetPosition(this), false);
				return;
			}
			if (TrySelectText(e.GetPosition(this), e.ClickCount, false)) {
				e.Handled = true;
				if (e.ClickCount == 1) {
					mSelecting = true;
					CaptureMouse();
				}
			}
			base.OnMouseLeftButtonDown(e);
		}
		/// <summary>
		/// Right-clicking focuses the editor unless an earlier handler already took the event.
		/// </summary>
		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e) {
			base.OnMouseRightButtonDown(e);
			if (!e.Handled) {
				e.Handled = Focus();
			}
		}
		/// <summary>
		/// Collapses both offsets to 0 and hides the caret, highlight and handles.
		/// CaretPositionChanged is not raised.
		/// </summary>
		private void ResetSelection() {
			mCaret.Visibility = Visibility.Collapsed;
			Selection.Data = null;
			mAnchorOffset = 0;
			mCaretOffset = 0;
			TextSelectionManager.HideTextHandles();
		}
		/// <summary>
		/// The offset is used as given; every caller keeps it within 0..ContentLength. A failed
		/// redraw resets the selection and returns false.
		/// </summary>
		public bool TryMoveCaret(int contentOffset, bool keepAnchorOffset) {
			mCaretOffset = contentOffset;
			if (!keepAnchorOffset) {
				mAnchorOffset = mCaretOffset;
			}
			mLeaveCaretAtLineEnd = false;
			TextHandlesShown = false;
			try {
				UpdateSelection();
			} catch (Exception) {
				ResetSelection();
				return false;
			}
			OnCaretPositionChanged(true);
			return true;
		}
		/// <summary>
		/// Maps a point to an offset, returning false for a miss so the mouse-down stays unhandled.
		/// A single click with handles snaps to the nearer edge of the word. For a word spanning
		/// 10..14, offset 11 snaps to 10 (1 ≤ 4), and offset 13 snaps to 15 (3 &gt; 2) with the
		/// line-end flag set. Counts above three return false.
		/// </summary>
		private bool TrySelectText(Point pt, int clickCount, bool showTextHandles) {
			bool dummy;
			try {
				var offset = TextPresenter.GetContentOffset(pt, this, true, out dummy);
				if (offset == null) {
					return false;
				}
				if (clickCount == 1) {
					int first;
					int last;
					if (showTextHandles && GetWord(offset.Value, out first, out last)) {
						if (offset - first <= last + 1 - offset) {
							offset = first;
							mLeaveCaretAtLineEnd = false;
						} else {
							offset = last + 1;
							mLeaveCaretAtLineEnd = true;
						}
					} else {
						mLeaveCaretAtLineEnd = dummy;
					}
					mAnchorOffset = mCaretOffset = offset.Value;
					TextHandlesShown = showTextHandles;
					UpdateSelection();
					OnCaretPositionChanged(false);
					return true;
				}
				// When the hit offset counts as a line end, the offset steps back one, so the word
				// or paragraph before the point is chosen.
				if (dummy && offset > 0) {
					offset--;
				}
				// A word spanning 10..14 gives anchor 10 and caret 15. If GetWord finds no word at
				// that offset, nothing is selected.
				if (clickCount == 2 && GetWord(offset.Value, out var selStart, out var selEnd)) {
					mAnchorOffset = selStart;
					mCaretOffset = selEnd + 1;
					mLeaveCaretAtLineEnd = true;
					TextHandlesShown = showTextHandles;
					UpdateSelection();
					OnCaretPositionChanged(false);
					return true;
				}
				if (clickCount == 3 && GetParagraph(offset.Value, out selStart, out selEnd)) {
					mAnchorOffset = selStart;
					mCaretOffset = selEnd + 1;
					mLeaveCaretAtLineEnd = true;
					TextHandlesShown = showTextHandles;
					UpdateSelection();
					OnCaretPositionChanged(false);
					return true;
				}
			} catch (Exception) {
				ResetSelection();
			}
			return false;
		}
		protected override void OnMouseUp(MouseButtonEventArgs e) {
			base.OnMouseUp(e);
			// Releasing capture raises OnLostMouseCapture, which ends the drag selection.
			ReleaseMouseCapture();
		}
		protected override void OnLostMouseCapture(MouseEventArgs e) {
			base.OnLostMouseCapture(e);
			mSelecting = false;
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (mSelecting) {
				e.Handled = true;
				// Extends from the anchor the initial click set, because this overload keeps the
				// anchor when updateTextHandles is false.
				TrySelectText(e.GetPosition(this), false);
			}
		}
		/// <summary>
		/// Moves only the caret to the point, and the presenter writes the line-end flag directly.
		/// It is used with false for mouse drags and Shift+click, and with true for handle drags,
		/// which also show the handles.
		/// </summary>
		private void TrySelectText(Point point, bool updateTextHandles) {
			try {
				var offset = TextPresenter.GetContentOffset(point, this, true, out mLeaveCaretAtLineEnd);
				if (offset == null) {
					return;
				}
				mCaretOffset = offset.Value;
				if (updateTextHandles && !DragStartedWithSelection) {
					mAnchorOffset = mCaretOffset;
				}
				TextHandlesShown = updateTextHandles;
				UpdateSelection();
				OnCaretPositionChanged(false);
			} catch (Exception) {
				ResetSelection();
			}
		}
		protected override void OnMouseDown(MouseButtonEventArgs e) {
			// The loop returns on its first pass, so any touch over the element swallows the
			// mouse-down before focus or selection can change.
			foreach (var touch in TouchesOver) {
				e.Handled = true;
				// Touch devices fire mouse down events, but will cause the selection to change if processed.
				return;
			}
			base.OnMouseDown(e);
			Focus();
		}
		/// <summary>
		/// Does nothing before SetContent. After a resize the caret is redrawn, with the line-end
		/// flag set first, because line layout may change.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
			base.OnRenderSizeChanged(sizeInfo);
			if (AnnotationView == null) {
				return;
			}
			mLeaveCaretAtLineEnd = true;
			TryUpdateSelection();
		}
		void OnLoaded(object sender, RoutedEventArgs e) {
			TextSelectionManager.AddHandleDragHandler(this, OnTextHandleDrag);
			TextSelectionManager.AddHandlePressHandler(this, OnTextHandlePress);
		}
		void OnUnloaded(object sender, RoutedEventArgs e) {
			TextSelectionManager.RemoveHandleDragHandler(this, OnTextHandleDrag);
			TextSelectionManager.RemoveHandlePressHandler(this, OnTextHandlePress);
		}
		/// <summary>
		/// Handle 0 sits on the anchor, so its offsets are swapped with the caret. That lets the
		/// drag, which always moves the caret, move the handle that was pressed.
		/// </summary>
		void OnTextHandlePress(object sender, TextHandleEventArgs e) {
			if (e.SelectedHandle == 0) {
				// User is dragging the first handle (left-most). Swap the anchor and caret offset.
				var anchor = AnchorOffset;
				mAnchorOffset = CaretOffset;
				mCaretOffset = anchor;
			}
			// Recorded after the swap, so it reflects whether any text was selected when the drag
			// began.
			DragStartedWithSelection = mAnchorOffset != mCaretOffset;
			e.Handled = true;
		}
		void OnTextHandleDrag(object sender, TextHandleEventArgs e) {
			TrySelectText(e.GetPosition(this), true);
			e.Handled = true;
		}
		/// <summary>
		/// A tap selects according to the tap count and shows the handles. Press-and-hold inside
		/// the selection, both ends included, leaves the event unhandled and the selection
		/// unchanged. Holding elsewhere selects a word there, like a double tap.
		/// </summary>
		protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e) {
			switch (e.SystemGesture) {
			case SystemGesture.Tap: {
					Focus();
					mMultiTapDetector.Tap(e);
					TrySelectText(mMultiTapDetector.Position, mMultiTapDetector.ClickCount, true);
					e.Handled = true;
					break;
				}
			case SystemGesture.HoldEnter: {
					Focus();
					// Check if the user has pressed and held within the selection.
					var offset = TextPresenter.GetContentOffset(e.GetPosition(this), this, false, out var dummy);
					if (offset != null && offset.Value >= Math.Min(CaretOffset, AnchorOffset) && offset.Value <= Math.Max(CaretOffset, AnchorOffset)) {
						break;
					}
					// User pressed and held outside the selection. Move the selection there.
					TrySelectText(e.GetPosition(this), 2, true);
					e.Handled = true;
					break;
				}
			}
			base.OnStylusSystemGesture(e);
		}
		private bool IsParagraphDelimiter(char ch) {
			return ch == '\n' || ch == '\r';
		}
		private bool IsWordDelimiter(char ch) {
			if (IsParagraphDelimiter(ch)) {
				return true;
			}
			if (ch == ' ' || ch == '\t' || ch == '\u00A0') {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Turns the presenter's start and count into an inclusive last index, e.g. start 10 and
		/// count 5 give 14. Callers use last + 1 as the exclusive end.
		/// </summary>
		private bool GetWord(int contentOffset, out int firstChar, out int lastChar) {
			int c;
			var rslt = TextPresenter.GetWordBoudaries(contentOffset, out firstChar, out c);
			lastChar = firstChar + c - 1;
			return rslt;
		}
		/// <summary>
		/// Same conversion as GetWord, for paragraph boundaries.
		/// </summary>
		private bool GetParagraph(int contentOffset, out int firstChar, out int lastChar) {
			int c;
			var rslt = TextPresenter.GetParagraphBoudaries(contentOffset, out firstChar, out c);
			lastChar = firstChar + c - 1;
			return rslt;
		}
		/// <summary>
		/// Keyboard and edit paths pass true to ask for scrolling to the caret, while pointer
		/// selection passes false.
		/// </summary>
		private void OnCaretPositionChanged(bool scrollToMakeVisible) {
			CaretPositionChanged?.Invoke(this, new CaretPositionChangedEventArgs(mCaret.X1, mCaret.Y1, mCaret.X2, mCaret.Y2, scrollToMakeVisible, mLeaveCaretAtLineEnd));
		}
		/// <summary>
		/// On every arrange, the caret brush is rebuilt from the caret endpoints translated into
		/// the page presentation view's coordinates. This only happens once an AnnotationView with
		/// a PagePresentationView is set.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeSize) {
			// Make sure caret remains visible as scrolling takes place.
			FrameworkElement owner;
			if ((owner = AnnotationView?.PagePresentationView) != null) {
				var pt0 = new Point(mCaret.X1, mCaret.Y1);
				var pt1 = new Point(mCaret.X2, mCaret.Y2);
				mCaret.Stroke = TextBlockEditor.CreateCaretBrush(owner, TranslatePoint(pt0, owner), TranslatePoint(pt1, owner));
			}
			return base.ArrangeOverride(arrangeSize);
		}
		/// <summary>
		/// Steps left one offset at a time until GetWord finds a word, then jumps to that word's
		/// first character. For "ab  cd" with the caret at 6, offset 5 lies in "cd", so the caret
		/// goes to 4. The anchor is kept.
		/// </summary>
		private void OnSelectLeftByWord(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			var offset = CaretOffset;
			while (offset > 0) {
				offset--;
				if (GetWord(offset, out var first, out var last)) {
					offset = first;
					break;
				}
			}
			TryMoveCaret(offset, true);
		}
		/// <summary>
		/// Leaves the current word, if any, then skips offsets where GetWord finds no word. For "ab
		/// cd" with the caret at 0, the caret goes past "ab" to 2 and then skips to 4. It stops at
		/// the content end.
		/// </summary>
		private void OnSelectRightByWord(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			var offset = CaretOffset;
			if (GetWord(offset, out var first, out var last)) {
				offset = last + 1;
			}
			while (offset < TextPresenter.ContentLength && !GetWord(offset, out var _, out var _)) {
				offset++;
			}
			TryMoveCaret(offset, true);
		}
		/// <summary>
		/// Same walk as OnSelectLeftByWord, but the selection collapses at the new offset.
		/// </summary>
		private void OnMoveLeftByWord(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			var offset = CaretOffset;
			while (offset > 0) {
				offset--;
				if (GetWord(offset, out var first, out var last)) {
					offset = first;
					break;
				}
			}
			TryMoveCaret(offset, false);
		}
		/// <summary>
		/// Same walk as OnSelectRightByWord, but the selection collapses at the new offset.
		/// </summary>
		private void OnMoveRightByWord(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			var offset = CaretOffset;
			if (GetWord(offset, out var first, out var last)) {
				offset = last + 1;
			}
			while (offset < TextPresenter.ContentLength && !GetWord(offset, out var _, out var _)) {
				offset++;
			}
			TryMoveCaret(offset, false);
		}
		/// <summary>
		/// Static routed command bound to Ctrl+Shift+V in the constructor and handled by
		/// OnPastePlainText.
		/// </summary>
		public static RoutedUICommand PastePlainTextCommand { get; } = new RoutedUICommand("Paste Plain Text", "PastePlainTextCommand", typeof(PageEditorView));
	}
}
