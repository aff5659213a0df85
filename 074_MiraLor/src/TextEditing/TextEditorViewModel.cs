/*
 * A view model that turns WPF bindings, commands, keyboard and IME input into calls on the
 * shapes-sheet editor exposed by the injected implementer. Edits go through EditText (only while
 * text editing is active) or EditTextProps (which also formats whole selected shapes when not
 * editing text), and both follow the action with selection, text-property and shape-changed
 * notifications. Selection is the editor's own range plus a local TextAnchor that keyboard and
 * drag selection extend from; the TextSelection setter validates ranges assigned through it and
 * refreshes the cached TextSelectionProperties that the formatting getters read. StartTextEditing
 * opens a change transaction before editing starts and StopTextEditing commits it afterwards,
 * while bullet and numbering preview images live in static caches shared by all instances.
 */
using DocumentLibrary;
using Fluent;
using QuareFen;
using QuareFen.Logging;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Controls.Behaviors;
using QuareFen.Wpf.Utils;
using QuareFen.Wpf.Windows;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Controls;
using MiraLor.Input;
using MiraLor.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using InputLanguage = System.Windows.Forms.InputLanguage;
using TextAlignment = DocumentLibrary.TextAlignment;
using Color = System.Windows.Media.Color;

namespace TextEditing
{
    /// <summary>
    /// Also serves as the IME-facing ITextEditor (IMETextEditor returns this) and as the paragraph
    /// settings source for dialogs.
    /// </summary>
    public class TextEditorViewModel : ViewModelBase, ITextEditor, IParagraphSettingsViewModel
    {
        #region [Fields]
        /// <summary>
        /// Category string passed to every Log call in this class.
        /// </summary>
        private const string TAG = "TextEditor";

        /// <summary>
        /// May be null; CreateEditCommand then returns commands unwrapped, and EditCommandFactory
        /// substitutes a pass-through instance.
        /// </summary>
        private readonly IEditCommandFactory editCommandFactory;

        #region Selection
        /// <summary>
        /// Fixed end of a keyboard or drag selection. OnTextSelectionChanged sets it to the cursor
        /// whenever the selection collapses, and the Select* methods always build the new range
        /// from this position to the moving end; StopTextEditing and SelectSilently reset it to 0.
        /// </summary>
        private int TextAnchor;
        /// <summary>
        /// Remembers whether the last selection sat in an empty bulleted paragraph, so leaving such
        /// a paragraph still raises a shape change.
        /// </summary>
        private bool WasOnEmptyBullet;
        #endregion

        #region Bullets and Numbering
        private ICommand setPredefinedBulletScheme;
        private ICommand setNumbering;
        #endregion

        #region Text Alignment
        private ICommand alignCmd;
        #endregion

        #region Colors
        /// <summary>
        /// Query over the installed keyboard input languages, created once on first use and read by
        /// SystemHasRtlLanguagesInstalled.
        /// </summary>
        private static readonly Lazy<IEnumerable<InputLanguage>> CurrentKeyboardLanguages = new Lazy<IEnumerable<InputLanguage>>(
            () => InputLanguage.InstalledInputLanguages.OfType<InputLanguage>());
        private ICommand setLastFontColorCmd;
        private bool isHighlighting;
        private Color selectedHighlightColor;
        private ICommand setHighlightColorCmd;
        #endregion

        #region FontSize
        private ICommand fontIncreaseCmd;
        private ICommand fontDecreaseCmd;
        private ICommand setFontSize;

        /// <summary>
        /// Ascending list of point sizes whose first and last entries equal MinFontSize and
        /// MaxFontSize.
        /// </summary>
        public static IEnumerable<int> FontSizes = new[] { 6, 7, 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 32, 36, 40, 44, 48, 54, 66, 72, 80, 88, 96, 115, 138, 166, 179, 215, 258, 310, 372, 400 };

        public const float MinFontSize = 6f;
        public const float MaxFontSize = 400f;
        #endregion

        #region Text Props
        /// <summary>
        /// Every name here receives a PropertyChanged in OnTextPropsChanged; a new property bound
        /// to the selection's formatting is not refreshed after edits unless its name is added.
        /// </summary>
        private static readonly string[] TEXT_PROPS_NAMES = new[] { "IsBold", "IsItalic", "IsUnderline", "IsStrikethrough", "IsSubscript", "IsSuperscript", "FontName", "FontColor","LastFontColor", "FontSize", "HasBullets", "SelectedBullet", "HasNumbering", "SelectedNumberingBullet", "AlignmentType", "CurrentCursorLanguageName", "ParagraphDirection", "LineSpacingPercent" };
        /// <summary>
        /// Snapshot of the formatting at the current selection; null when no shape is selected
        /// after editing stops.
        /// </summary>
        private TextSelectionProperties textProps;
        #endregion

        #region Selection
        /// <summary>
        /// True while a pointer drag is extending the selection; the TextSelection setter then
        /// ignores assignments that repeat the current range.
        /// </summary>
        private bool disableSelectionChanges;
        #endregion

        #region Bullets
        /// <summary>
        /// Matches either a carriage return or a run of word characters with its trailing spaces or
        /// tabs; Words yields the start index of each match. For "ab cd\r" the matches start at 0
        /// ("ab "), 3 ("cd") and 5 ("\r").
        /// </summary>
        private static readonly Lazy<Regex> WORDS_REGEX = new Lazy<Regex>(() => new Regex(@"\r|\w+[\ \t]*"));

        /// <summary>
        /// The order of these eight entries is the gallery order; AllButLast drops the final entry
        /// so a custom or symbol preview can take its place.
        /// </summary>
        private static readonly IEnumerable<(PredefinedBulletScheme bullet, string title, string description)> BULLETS_INFO = new[]
        {
            (PredefinedBulletScheme.no_bullet, OfficeSuite.Localization.Resources.OfficeStrings.ttBulletsNoBullets, OfficeSuite.Localization.Resources.OfficeStrings.tdBulletsNoBullets),
            (PredefinedBulletScheme.filledRound, OfficeSuite.Localization.Resources.OfficeStrings.ttBulletsFilledRound, OfficeSuite.Localization.Resources.OfficeStrings.tdBulletsFilledRound),
            (PredefinedBulletScheme.hollowRound, OfficeSuite.Localization.Resources.OfficeStrings.ttBulletsHollowRound, OfficeSuite.Localization.Resources.OfficeStrings.tdBulletsHollowRound),
            (PredefinedBulletScheme.filledSquare, OfficeSuite.Localization.Resources.OfficeStrings.ttBulletsFilledSquare, OfficeSuite.Localization.Resources.OfficeStrings.tdBulletsFilledSquare),
            (PredefinedBulletScheme.hollowSquare, OfficeSuite.Localization.Resources.OfficeStrings.ttBulletsHollowSquare, OfficeSuite.Localization.Resources.OfficeStrings.tdBulletsHollowSquare),
            (PredefinedBulletScheme.star, OfficeSuite.Localization.Resources.OfficeStrings.ttBulletsStar, OfficeSuite.Localization.Resources.OfficeStrings.tdBulletsStar),
            (PredefinedBulletScheme.arrow, OfficeSuite.Localization.Resources.OfficeStrings.ttBulletsArrow, OfficeSuite.Localization.Resources.OfficeStrings.tdBulletsArrow),
            (PredefinedBulletScheme.checkmark, OfficeSuite.Localization.Resources.OfficeStrings.ttBulletsCheckmark, OfficeSuite.Localization.Resources.OfficeStrings.tdBulletsCheckmark)
        };

        /// <summary>
        /// Just the scheme values of BULLETS_INFO, in the same order.
        /// </summary>
        private static readonly Lazy<IEnumerable<PredefinedBulletScheme>> BulletsList = new Lazy<IEnumerable<PredefinedBulletScheme>>(() => BULLETS_INFO.Select(b => b.Item1));

        /// <summary>
        /// Preview images keyed only by scheme, so they are cleared whenever the preview colour
        /// (or, for numbering, the start number) changes; they are static and shared by every
        /// instance.
        /// </summary>
        private static readonly Dictionary<PredefinedBulletScheme, ImageSource> BulletsCache = new Dictionary<PredefinedBulletScheme, ImageSource>();
        private static readonly Dictionary<NumberingScheme, ImageSource> NumberingCache = new Dictionary<NumberingScheme, ImageSource>();
        /// <summary>
        /// Preview colour used when the bullet colour is missing or white, see
        /// GetPreviewBulletColor.
        /// </summary>
        private static readonly ColorItem BULLET_DEFAULT_COLOR = new ColorItem(Colors.Black, null);
        private static readonly ColorItem WHITE = new ColorItem(Colors.White, null);

        #endregion

        #region Numbering
        /// <summary>
        /// Start number the numbering cache was last built for; a different start number clears
        /// NumberingCache.
        /// </summary>
        private static int? LastBulletStartNumber = 1;

        /// <summary>
        /// Gallery order of the numbering schemes, with titles and descriptions looked up by the TT
        /// and TD overloads.
        /// </summary>
        private static readonly IEnumerable<(NumberingScheme numbering, string title, string description)> NUMBERINGS_INFO = new[]
        {
            (NumberingScheme.NONE, OfficeSuite.Localization.Resources.OfficeStrings.ttNumberingNone, OfficeSuite.Localization.Resources.OfficeStrings.tdNumberingNone),
            (NumberingScheme.arabicPeriod, OfficeSuite.Localization.Resources.OfficeStrings.ttNumberingArabicPeriod, OfficeSuite.Localization.Resources.OfficeStrings.tdNumberingArabicPeriod),
            (NumberingScheme.arabicParenR, OfficeSuite.Localization.Resources.OfficeStrings.ttNumberingArabicParenR, OfficeSuite.Localization.Resources.OfficeStrings.tdNumberingArabicParenR),
            (NumberingScheme.romanUcPeriod, OfficeSuite.Localization.Resources.OfficeStrings.ttNumberingRomanUcPeriod, OfficeSuite.Localization.Resources.OfficeStrings.tdNumberingRomanUcPeriod),
            (NumberingScheme.alphaUcPeriod, OfficeSuite.Localization.Resources.OfficeStrings.ttNumberingAlphaUcPeriod, OfficeSuite.Localization.Resources.OfficeStrings.tdNumberingAlphaUcPeriod),
            (NumberingScheme.alphaLcParenR, OfficeSuite.Localization.Resources.OfficeStrings.ttNumberingAlphaLcParenR, OfficeSuite.Localization.Resources.OfficeStrings.tdNumberingAlphaLcParenR),
            (NumberingScheme.alphaLcPeriod, OfficeSuite.Localization.Resources.OfficeStrings.ttNumberingAlphaLcPeriod, OfficeSuite.Localization.Resources.OfficeStrings.tdNumberingAlphaLcPeriod),
            (NumberingScheme.romanLcPeriod, OfficeSuite.Localization.Resources.OfficeStrings.ttNumberingRomanLcPeriod, OfficeSuite.Localization.Resources.OfficeStrings.tdNumberingRomanLcPeriod)
        };

        private static readonly Lazy<IEnumerable<NumberingScheme>> NumberingList = new Lazy<IEnumerable<NumberingScheme>>(() => NUMBERINGS_INFO.Select(n => n.numbering));
        /// <summary>
        /// Used by LineSpacingItems to check a menu item when LineSpacingPercent matches its value.
        /// </summary>
        private static readonly IValueConverter FloatToBoolConverter = new FloatToBooleanComparerConverter();
        #endregion

        #endregion

        /// <summary>
        /// Number of characters GetCursorLoad includes on each side of the selection.
        /// </summary>
        public int MaxTextLoad { get; set; } = 7500;

        /// <summary>
        /// Null callbacks are replaced with no-op delegates and a null canEditDocument with one
        /// returning true, so later code invokes them without null checks.
        /// </summary>
        public TextEditorViewModel(
            ICommonTextEditor implementer,
            Action afterBeginChanges = null,
            Action afterCommitChanges = null,
            Action afterShapeChange = null,
            Func<bool> canEditDocument = null,
            IEditCommandFactory editCommandFactory = null)
        {
            Implementer = implementer;
            AfterBeginChanges = afterBeginChanges ?? (() => { });
            AfterCommitChanges = afterCommitChanges ?? (() => { });
            AfterShapeChange = afterShapeChange ?? (() => { });
            CanEditDocumentF = canEditDocument ?? (() => true);
            this.editCommandFactory = editCommandFactory;
        }

        /// <summary>
        /// Lets the injected factory wrap every command this class creates; with no factory the
        /// command is returned as is.
        /// </summary>
        protected internal ICommand CreateEditCommand(ICommand command)
        {
            return editCommandFactory?.Create(command) ?? command;
        }

        /// <summary>
        /// Always non-null, unlike the editCommandFactory field.
        /// </summary>
        internal IEditCommandFactory EditCommandFactory => editCommandFactory ?? PassThroughEditCommandFactory.Instance;

        protected ICommonTextEditor Implementer { get; set; }

        public Action AfterBeginChanges { get; }

        public Action AfterCommitChanges { get; }

        private Action AfterShapeChange { get; }

        /// <summary>
        /// Read through Implementer on every access, so it follows whatever editor the implementer
        /// currently exposes.
        /// </summary>
        protected ShapesSheetEditor ShapesSheetEditor => Implementer.ShapesSheetEditor;

        public event EventHandler OnBeginChanges;
        public event EventHandler OnEndChanges;

        #region Colors

        /// <summary>
        /// Returns null when there is no implementer; conversion itself is done by the implementer.
        /// </summary>
        private DrawMLColor ToDrawMLColor(ColorItem colorItem)
        {
            return Implementer?.ToDrawMLColor(colorItem);
        }

        private ColorItem ToColorItem(DrawMLColor drawMLColor)
        {
            return Implementer?.ToColorItem(drawMLColor);
        }

        /// <summary>
        /// Decides direction from the language's culture text info.
        /// </summary>
        private static bool IsRightToLeft(InputLanguage lang)
        {
            return lang.Culture.TextInfo.IsRightToLeft;
        }

        /// <summary>
        /// True when any installed input language has a right-to-left culture.
        /// </summary>
        public bool SystemHasRtlLanguagesInstalled => CurrentKeyboardLanguages.Value.Any(IsRightToLeft);

        #endregion

        #region Editing

        /// <summary>
        /// False when there is no sheet editor.
        /// </summary>
        public bool IsPerformingChanges => ShapesSheetEditor?.isPerformingChanges() ?? false;

        /// <summary>
        /// Returns early when a transaction is already open, so a nested call never starts a second
        /// one or raises a second begin notification.
        /// </summary>
        public void BeginChanges()
        {
            if (IsPerformingChanges) return;

            Log.WriteDebug(TAG, "Begin changes.");

            ShapesSheetEditor.beginChanges();
            NotifyBeginChanges();
        }

        /// <summary>
        /// Starts a transaction on a sub-editor such as a fill editor. IsEditingText is read first;
        /// the begin notification fires only when text editing is not active, because a text
        /// editing session already announced its own begin.
        /// </summary>
        public void BeginTextChanges(IShapeEditor textEditor)
        {
            var isEditingText = IsEditingText;

            if (textEditor != null && !textEditor.isPerformingChanges())
            {
                Log.WriteDebug(TAG, "Begin text changes.");

                textEditor.beginChanges();
                if (!isEditingText)
                {
                    NotifyBeginChanges();
                }
            }
        }

        /// <summary>
        /// Raises OnBeginChanges and then the constructor's AfterBeginChanges callback, in that
        /// order.
        /// </summary>
        public void NotifyBeginChanges()
        {
            OnBeginChanges?.Invoke(this, EventArgs.Empty);
            AfterBeginChanges();
        }

        /// <summary>
        /// Cancels the sheet editor's transaction but raises the same end notifications as a
        /// commit, including AfterCommitChanges; nothing happens when no transaction is open.
        /// </summary>
        public void CancelChanges()
        {
            if (IsPerformingChanges)
            {
                CancelChangesPrv();
                OnCommitChanges();
                Log.WriteDebug(TAG, "Commit changes.");
            }
        }

        /// <summary>
        /// Does nothing when no transaction is open; otherwise commits through the overridable
        /// CommitChangesPrv and then notifies listeners.
        /// </summary>
        public void CommitChanges()
        {
            if (IsPerformingChanges)
            {
                CommitChangesPrv();
                OnCommitChanges();
                Log.WriteDebug(TAG, "Commit changes.");
            }
        }
        /// <summary>
        /// Overridable so derived editors can commit differently; CommitChanges calls it only while
        /// a transaction is open.
        /// </summary>
        protected virtual void CommitChangesPrv()
        {
            ShapesSheetEditor.commitChanges();
        }

        /// <summary>
        /// Overridable counterpart of CommitChangesPrv used by CancelChanges.
        /// </summary>
        protected virtual void CancelChangesPrv()
        {
            ShapesSheetEditor.cancelChanges();
        }

        /// <summary>
        /// Notifies only when the sub-editor was in a transaction and its commitChanges returned
        /// true, and, as in BeginTextChanges, skips the notification during text editing.
        /// </summary>
        public void CommitTextChanges(IShapeEditor textEditor)
        {
            if (textEditor != null && textEditor.isPerformingChanges() && textEditor.commitChanges())
            {
                if (!IsEditingText)
                {
                    OnCommitChanges();
                }

                Log.WriteDebug(TAG, "Commit text changes.");
            }
        }

        /// <summary>
        /// Raises OnEndChanges and then the AfterCommitChanges callback.
        /// </summary>
        public void OnCommitChanges()
        {
            OnEndChanges?.Invoke(this, EventArgs.Empty);
            AfterCommitChanges();
        }

        /// <summary>
        /// Unlike OnCommitChanges, raises only OnEndChanges and does not run AfterCommitChanges.
        /// </summary>
        public void OnCancelChanges()
        {
            OnEndChanges?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ShapeChanged;
        public event EventHandler TextSelected;
        public event EventHandler TextUnselected;
        public event EventHandler TextSelectionChanged;
        public event EventHandler<IEnumerable<IEnumerable<Point>>> TextCompositionChanged;


        protected virtual void OnTextUnselected(EventArgs e)
        {
            TextUnselected?.Invoke(this, e);
        }

        /// <summary>
        /// Inserts at the current selection with the current keyboard language; passing false to
        /// EditText turns highlighting mode off.
        /// </summary>
        private void InsertText(string text)
        {
            EditText(() => ShapesSheetEditor.insertText(text, Language), false);
        }

        private void ReplaceText(int start, int end, string text)
        {
            EditText(() => ShapesSheetEditor.replaceText(start, end, text, Language, true, false), false);
        }

        /// <summary>
        /// Culture name of the active keyboard layout, read on each use, so text typed after a
        /// layout switch is inserted with the new language.
        /// </summary>
        private static string Language => InputLanguage.CurrentInputLanguage.Culture.ToString();

        private static string InputLanguageName => InputLanguage.CurrentInputLanguage.Culture.DisplayName;

        /// <summary>
        /// Inserts a tab character at the cursor; unlike TabBackward it does not change
        /// indentation.
        /// </summary>
        public void Tab()
        {
            EditText(() => ShapesSheetEditor.insertTab(Language), false);
        }

        /// <summary>
        /// Shift+Tab maps to one indent level less rather than removing a tab character.
        /// </summary>
        public void TabBackward()
        {
            DecreaseIndent();
        }

        /// <summary>
        /// Deletes forward only when there is a start cursor and its position is below
        /// EditedText.Length - 1; for a 6-character text a cursor at 5 deletes nothing.
        /// </summary>
        public void Delete()
        {
            var start = Start;
            var text = EditedText;
            if (start != null && text != null && start.getTextPosition() < text.Length - 1)
            {
                EditText(() => ShapesSheetEditor.deleteForward(), false);
            }
        }

        /// <summary>
        /// Uses the same position guard as Delete and cuts the range from Start to End.
        /// </summary>
        public void CutText()
        {
            var start = Start;
            var text = EditedText;

            if (start != null && text != null && start.getTextPosition() < text.Length - 1)
            {
                EditText(() => ShapesSheetEditor.cutText(start.getTextPosition(), End.getTextPosition()), false);
            }

        }

        internal void Space()
        {
            InsertText(" ");
        }

        /// <summary>
        /// A paragraph break is inserted as a carriage return, the same character the Words regex
        /// treats as a separate word.
        /// </summary>
        internal void EnterParagraphBreak()
        {
            InsertText("\r");
        }

        /// <summary>
        /// Line breaks go through the editor's own insertLineBreak rather than a character insert.
        /// </summary>
        internal void EnterLineBreak()
        {
            EditText(() => ShapesSheetEditor.insertLineBreak(Language), false);
        }

        /// <summary>
        /// The editor decides whether Backspace performs its special action (checked first) or a
        /// plain backward delete.
        /// </summary>
        internal void Backspace()
        {
            EditText(() =>
            {
                if (ShapesSheetEditor.canPerformSpecialDeleteBackwardAction())
                {
                    ShapesSheetEditor.specialDeleteBackwardAction();
                }
                else
                {
                    ShapesSheetEditor.deleteBackward();
                }
            }, false);
        }

        #endregion

        #region Text Editing API

        /// <summary>
        /// False when there is no sheet editor.
        /// </summary>
        public bool CanEditText => ShapesSheetEditor?.canStartTextEditing() ?? false;

        #region Selection

        public bool HasShapeWithEditableTextPropertiesInSelection => ShapesSheetEditor?.hasShapeWithEditableTextPropertiesInSelection() ?? false;

        public TextCursorPosition Start => TextSelection?.getStartCursor();

        public TextCursorPosition End => TextSelection?.getEndCursor();

        /// <summary>
        /// Reading returns the editor's live range; assigning runs validation, refreshes formatting
        /// and raises selection events.
        /// </summary>
        public TextSelectionRange TextSelection
        {
            get
            {
                return ShapesSheetEditor?.getTextSelection();
            }
            private set
            {
                // Assignments are ignored without a range, edited text or editor.
                if (value == null || EditedText == null || ShapesSheetEditor == null) return;

                var newStart = value.getStartCursor();
                var newEnd = value.getEndCursor();
                var curStart = TextSelection.getStartCursor();
                var curEnd = TextSelection.getEndCursor();

                // While a drag is in progress, a range equal to the current one is dropped so
                // repeated pointer moves over the same character cause no refresh.
                if (newStart.getTextPosition() == curStart.getTextPosition() &&
                    newEnd.getTextPosition() == curEnd.getTextPosition() && DisableSelectionChanges)
                {
                    return;
                }

                var len = EditedText.Length;
                var pos1 = newStart.getTextPosition();
                var pos2 = newEnd.getTextPosition();

                // Both ends must lie in 0..length and be ordered; for a 10-character text, 0..10
                // is accepted while 8..3 or 4..11 is silently ignored.
                if (pos1 >= 0 && pos1 <= len && pos2 >= 0 && pos2 <= len && pos1 <= pos2)
                {
                    ShapesSheetEditor.setTextSelection(value);
                    UpdateTextProps();
                    OnTextSelectionChanged();

                    // A shape change fires when entering an empty bulleted paragraph and once more
                    // when leaving one, after which WasOnEmptyBullet is cleared; moves between
                    // ordinary paragraphs raise nothing here.
                    var isSelectionInEmptyParagraphWithBullet = ShapesSheetEditor.isSelectionInEmptyParagraphWithBullet();
                    if (isSelectionInEmptyParagraphWithBullet || WasOnEmptyBullet)
                    {
                        OnShapeChanged();
                        WasOnEmptyBullet = isSelectionInEmptyParagraphWithBullet;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the cached formatting snapshot; the TextProps setter then raises all dependent
        /// property notifications.
        /// </summary>
        public void UpdateTextProps()
        {
            TextProps = ShapesSheetEditor.getTextSelectionProperties();
        }

        /// <summary>
        /// Starts suppressing duplicate selection updates until StopSelection, and selects from
        /// TextAnchor to the text position under the point.
        /// </summary>
        public void ExtendSelection(Point point)
        {
            if (ShapesSheetEditor == null) return;

            DisableSelectionChanges = true;

            var pos = ShapesSheetEditor.getTextPositionFromPoint(point, true, false);

            SetTextSelection(new TextCursorPosition(TextAnchor), pos);
        }

        /// <summary>
        /// Two-point variant for touch handles; when both points resolve to the same position the
        /// selection is left unchanged.
        /// </summary>
        internal void ExtendSelection(Point point1, Point point2)
        {
            if (ShapesSheetEditor == null) return;

            DisableSelectionChanges = true;

            var pos1 = ShapesSheetEditor.getTextPositionFromPoint(point1, true, false);
            var pos2 = ShapesSheetEditor.getTextPositionFromPoint(point2, true, false);

            if (pos1.getTextPosition() != pos2.getTextPosition())
            {
                SetTextSelection(pos1, pos2);
            }
        }


        /// <summary>
        /// Selects the word around the current Start, not around a hit point.
        /// </summary>
        private void SelectWord()
        {
            TextSelection = ShapesSheetEditor.getWordSelectionRangeForPosition(Start);
        }

        /// <summary>
        /// Orders the two cursors so the range start is never after its end; null cursors are
        /// ignored.
        /// </summary>
        public void SetTextSelection(TextCursorPosition start, TextCursorPosition end)
        {
            if (start == null || end == null) return;

            if (start.getTextPosition() < end.getTextPosition())
            {
                TextSelection = new TextSelectionRange(start, end);
            }
            else
            {
                TextSelection = new TextSelectionRange(end, start);
            }
        }

        /// <summary>
        /// The end that is not the anchor moves back one character. With anchor 5 and selection
        /// 5..8 the End moves to 7, giving 5..7; with anchor 5 and selection 3..5 the anchor is not
        /// below End, so Start moves from 3 to 2, giving 2..5.
        /// </summary>
        private void ExtendLeft()
        {
            if (Start == null || End == null) return;

            TextCursorPosition prev;
            if (TextAnchor < End.getTextPosition())
            {
                prev = ShapesSheetEditor.movePositionBackwardsByCharacter(End);
            }
            else
            {
                prev = ShapesSheetEditor.movePositionBackwardsByCharacter(Start);
            }

            SetTextSelection(new TextCursorPosition(TextAnchor), prev);
        }

        /// <summary>
        /// Mirror of ExtendLeft: the non-anchor end moves forward one character, and
        /// SetTextSelection reorders the range if the move crosses the anchor.
        /// </summary>
        private void ExtendRight()
        {
            if (Start == null || End == null) return;

            TextCursorPosition next;
            if (TextAnchor < End.getTextPosition())
            {
                next = ShapesSheetEditor.movePositionForwardByCharacter(End);
            }
            else
            {
                next = ShapesSheetEditor.movePositionForwardByCharacter(Start);
            }


            SetTextSelection(new TextCursorPosition(TextAnchor), next);
        }

        /// <summary>
        /// In a right-to-left paragraph the left arrow extends visually, which is forward in text
        /// order, so left and right are swapped.
        /// </summary>
        internal void SelectLeftByCharacter()
        {
            if (IsParagraphLTR)
            {
                ExtendLeft();
            }
            else
            {
                ExtendRight();
            }
        }

        internal void SelectRightByCharacter()
        {
            if (IsParagraphLTR)
            {
                ExtendRight();
            }
            else
            {
                ExtendLeft();
            }
        }

        /// <summary>
        /// Extends from the anchor to the line above, mapping from Start regardless of which end is
        /// anchored.
        /// </summary>
        internal void SelectUpByLine()
        {
            if (ShapesSheetEditor == null || Start == null) return;

            var newPos = ShapesSheetEditor.mapPositionToAnotherLine(Start, -1); // -1 => up
            SetTextSelection(new TextCursorPosition(TextAnchor), newPos);
        }

        /// <summary>
        /// Maps from End rather than Start, so the line below is measured from the bottom of the
        /// selection.
        /// </summary>
        internal void SelectDownByLine()
        {
            if (ShapesSheetEditor == null || End == null) return;

            var newPos = ShapesSheetEditor.mapPositionToAnotherLine(End, 1); // 1 => down
            SetTextSelection(new TextCursorPosition(TextAnchor), newPos);
        }

        /// <summary>
        /// Selects 0..length of the edited text through the validating TextSelection setter.
        /// </summary>
        public void SelectAll()
        {
            TextSelection = new TextSelectionRange(
                new TextCursorPosition(0),
                new TextCursorPosition(EditedText.Length));
        }

        internal void SelectLeftByWord()
        {
            if (IsParagraphLTR)
            {
                SelectLeftByWordPrv();
            }
            else
            {
                SelectRightByWordPrv();
            }
        }

        /// <summary>
        /// The moving end jumps to the previous word start. For "ab cd\r" with anchor 3 and
        /// selection 3..5, Start is not below the anchor, so End 5 goes to PreviousWordPos(5) = 3
        /// and the selection collapses to 3..3.
        /// </summary>
        private void SelectLeftByWordPrv()
        {
            var start = Start.getTextPosition();
            var end = End.getTextPosition();
            var prev = start < TextAnchor ? PreviousWordPos(start) : PreviousWordPos(end);
            SetTextSelection(new TextCursorPosition(TextAnchor), new TextCursorPosition(prev));
        }

        internal void SelectRightByWord()
        {
            if (IsParagraphLTR)
            {
                SelectRightByWordPrv();
            }
            else
            {
                SelectLeftByWordPrv();
            }
        }

        private void SelectRightByWordPrv()
        {
            var start = Start.getTextPosition();
            var end = End.getTextPosition();
            // Here, start before the anchor means the moving end is start; otherwise the end is
            // extended.
            var next = start < TextAnchor ? NextWordPos(start) : NextWordPos(end);
            SetTextSelection(new TextCursorPosition(TextAnchor), new TextCursorPosition(next));
        }

        internal void MoveLeftByWord()
        {
            if (IsParagraphLTR)
            {
                MoveLeftByWordPrv();
            }
            else
            {
                MoveRightByWordPrv();
            }
        }

        /// <summary>
        /// Collapses the selection to the previous word start before the lower end of the
        /// selection.
        /// </summary>
        private void MoveLeftByWordPrv()
        {
            var pos1 = Start.getTextPosition();
            var pos2 = End.getTextPosition();

            var start = Math.Min(pos1, pos2);
            var prev = PreviousWordPos(start);
            TextSelection = new TextSelectionRange(new TextCursorPosition(prev), new TextCursorPosition(prev));
        }

        /// <summary>
        /// Last word start before pos, or 0 when none exists because LastOrDefault returns the
        /// default int; for "ab cd\r", PreviousWordPos(3) is 0 and PreviousWordPos(0) is 0.
        /// </summary>
        private int PreviousWordPos(int pos)
        {
            return Words.LastOrDefault(x => x < pos);
        }

        internal void MoveRightByWord()
        {
            if (IsParagraphLTR)
            {
                MoveRightByWordPrv();
            }
            else
            {
                MoveLeftByWordPrv();
            }
        }

        /// <summary>
        /// Collapses the selection to the next word start after the upper end of the selection.
        /// </summary>
        private void MoveRightByWordPrv()
        {
            var pos1 = Start.getTextPosition();
            var pos2 = End.getTextPosition();

            var end = Math.Max(pos1, pos2);
            var next = NextWordPos(end);
            TextSelection = new TextSelectionRange(new TextCursorPosition(next), new TextCursorPosition(next));
        }

        /// <summary>
        /// Start of the line containing Start, taken from the editor's line range for that
        /// position.
        /// </summary>
        private TextCursorPosition LineStart => ShapesSheetEditor.getLineSelectionRangeForPosition(Start).getStartCursor();

        internal void MoveToLineStart()
        {
            TextSelection = new TextSelectionRange(LineStart, LineStart);
        }

        /// <summary>
        /// End of the line containing End.
        /// </summary>
        private TextCursorPosition LineEnd => ShapesSheetEditor.getLineSelectionRangeForPosition(End).getEndCursor();

        internal void MoveToLineEnd()
        {
            TextSelection = new TextSelectionRange(LineEnd, LineEnd);
        }

        internal void SelectToLineStart()
        {
            SetTextSelection(new TextCursorPosition(TextAnchor), LineStart);
        }

        internal void SelectToLineEnd()
        {
            SetTextSelection(new TextCursorPosition(TextAnchor), LineEnd);
        }

        internal void SelectToDocumentStart()
        {
            SetTextSelection(new TextCursorPosition(TextAnchor), TextStart);
        }

        internal void SelectToDocumentEnd()
        {
            SetTextSelection(new TextCursorPosition(TextAnchor), TextEnd);
        }

        /// <summary>
        /// Extends the selection to the next word boundary and then calls Delete, so what is
        /// removed depends on how deleteForward treats that selection.
        /// </summary>
        internal void DeleteNextWord()
        {
            SelectRightByWord();
            Delete();
        }

        internal void DeletePreviousWord()
        {
            SelectLeftByWord();
            Delete();
        }

        /// <summary>
        /// Position 0 as a new cursor object on each read.
        /// </summary>
        private TextCursorPosition TextStart => new TextCursorPosition(0);

        internal void MoveToTextStart()
        {
            TextSelection = new TextSelectionRange(TextStart, TextStart);
        }

        /// <summary>
        /// Position just past the last character, rebuilt from the current text length on each
        /// read.
        /// </summary>
        private TextCursorPosition TextEnd => new TextCursorPosition(EditedText.Length);

        internal void MoveToTextEnd()
        {
            TextSelection = new TextSelectionRange(TextEnd, TextEnd);
        }

        /// <summary>
        /// First word start after pos, or the text length when none follows: for "ab cd\r"
        /// NextWordPos(1) is 3 and NextWordPos(5) is 6. First throws InvalidOperationException on
        /// no match, which is the case caught here.
        /// </summary>
        private int NextWordPos(int pos)
        {
            try
            {
                return Words.First(x => x > pos);
            }
            catch (InvalidOperationException)
            {
                return EditedText.Length;
            }
        }

        /// <summary>
        /// A collapsed selection moves the anchor to the cursor, so the next shift-selection starts
        /// from there; IMETextSelection is notified so the IME reads the new range.
        /// </summary>
        private void OnTextSelectionChanged()
        {
            if (ShapesSheetEditor == null || TextSelection == null) return;

            if (TextSelection.isEmpty())
            {
                TextAnchor = Start.getTextPosition();
            }

            TextSelectionChanged?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(IMETextSelection));
        }

        /// <summary>
        /// Raises ShapeChanged and then the constructor's AfterShapeChange callback.
        /// </summary>
        public virtual void OnShapeChanged()
        {
            ShapeChanged?.Invoke(this, EventArgs.Empty);
            AfterShapeChange?.Invoke();
        }

        /// <summary>
        /// Editor cursor rectangle corners while editing text; two default (0,0) points otherwise.
        /// </summary>
        public (Point start, Point end) TextCursor
        {
            get
            {
                Point start;
                Point end;
                if (IsEditingText)
                {
                    (start, end) = ShapesSheetEditor.GetCursorRect();
                }
                else
                {
                    start = new Point();
                    end = new Point();
                }

                return (start, end);
            }
        }

        /// <summary>
        /// Screen positions for selection handles; both flags are passed straight to the editor.
        /// </summary>
        internal (Point start, Point end) GetSelectionTapPositions(bool middle1, bool middle2)
        {
            return ShapesSheetEditor.GetSelectionTapPositions(middle1, middle2);
        }

        internal Geometry SelectionPath => ShapesSheetEditor.GetTextSelectionPath();

        #endregion

        #endregion

        #region TextComposition

        /// <summary>
        /// Raises TextCompositionChanged with the editor's rectangles for the composition range; an
        /// inverted range or missing editor raises nothing.
        /// </summary>
        private void OnTextCompositionChanged(int start, int end)
        {
            if (ShapesSheetEditor == null || start > end) return;
            var rects = ShapesSheetEditor.GetTextCompositionRects(start, end);
            TextCompositionChanged?.Invoke(this, rects);
        }

        private void MoveCursorForward()
        {
            MoveCursor(true);
        }

        private void MoveCursorBackward()
        {
            MoveCursor(false);
        }

        /// <summary>
        /// Moves one step from Start in the given direction and collapses the selection there,
        /// discarding any range.
        /// </summary>
        private void MoveCursor(bool forward)
        {
            var newPos = ShapesSheetEditor.movePosition(Start, forward);
            TextSelection = new TextSelectionRange(newPos, newPos);
        }

        #endregion

        #region Bold

        internal void ToggleBold()
        {
            EditTextProps(() => ShapesSheetEditor.toggleBold());
        }

        public bool IsBold => TextProps?.isBold() ?? false;

        #endregion

        #region Italic

        internal void ToggleItalic()
        {
            EditTextProps(() => ShapesSheetEditor.toggleItalic());
        }

        public bool IsItalic => TextProps?.isItalic() ?? false;

        #endregion

        #region Underline

        internal void ToggleUnderline()
        {
            EditTextProps(() => ShapesSheetEditor.toggleUnderline());
        }

        /// <summary>
        /// Language code of the selection's text, or -1 when there is no formatting snapshot;
        /// setting it applies the language through EditTextProps.
        /// </summary>
        public int LanguageCodeInt
        {
            get => HasTextProps ? TextProps.getLanguageCode() : -1;
            set => EditTextProps(() => ShapesSheetEditor?.setLanguage(value));
        }

        /// <summary>
        /// Turns a display name with a parenthesised region into a dash form: "English (United
        /// States)" becomes "English - United States".
        /// </summary>
        private string FixLanguageName(string languageName)
        {
            return languageName.Replace("(", "- ").Replace(")", "");
        }

        /// <summary>
        /// Name of the language for the selected text, falling back to the keyboard layout's
        /// language when the code is negative.
        /// </summary>
        public string CurrentCursorLanguageName
        {
            get
            {
                var lcid = LanguageCodeInt;
                if (lcid < 0)
                {
                    return FixLanguageName(InputLanguageName);
                }

                // GetCultureInfo throws for codes it does not know; the exception is swallowed and
                // an empty string is returned.
                try
                {
                    var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(lcid);
                    if (cultureInfo != null)
                    {
                        return FixLanguageName(cultureInfo.DisplayName);
                    }
                }
                catch
                {
                }

                return string.Empty;
            }
        }

        public bool IsUnderline => TextProps?.isUnderlined() ?? false;

        #endregion

        #region Strikethrough

        internal bool CanToggleStrikethrough => HasTextProps;

        internal void ToggleStrikethrough()
        {
            EditTextProps(() => ShapesSheetEditor.toggleStrikethrough());
        }

        public bool IsStrikethrough => TextProps?.getStrikethrough() ?? false;

        #endregion

        #region Subscript

        internal bool CanToggleSubscript => HasTextProps;

        internal void ToggleSubscript()
        {
            EditTextProps(() => ShapesSheetEditor.toggleSubscript());
        }

        public bool IsSubscript => TextProps?.isSubscript() ?? false;

        #endregion

        #region Superscript

        internal bool CanToggleSuperscript => HasTextProps;

        internal void ToggleSuperscript()
        {
            EditTextProps(() => ShapesSheetEditor.toggleSuperscript());
        }

        public bool IsSuperscript => TextProps?.isSuperscript() ?? false;

        #endregion

        internal bool CanClearFormatting => HasTextProps;

        internal void ClearFormatting()
        {
            EditTextProps(() => ShapesSheetEditor.clearCharacterFormatting());
        }

        internal bool CanSetParagraphDirection => HasTextProps;

        public ParagraphDirection ParagraphDirection
        {
            // INVALID when there is no formatting snapshot (or the document is not editable); LTR
            // when the snapshot yields no direction.
            get => HasTextProps ? TextProps?.getParagraphDirection() ?? ParagraphDirection.LTR : ParagraphDirection.INVALID;
            internal set
            {
                EditTextProps(() => ShapesSheetEditor.setParagraphDirection(value));
            }
        }

        #region Bullets

        /// <summary>
        /// Cached command that toggles bullets on the selection; the command argument is ignored.
        /// </summary>
        public ICommand SetPredefinedBulletScheme
        {
            get
            {
                return setPredefinedBulletScheme ?? (setPredefinedBulletScheme =
                    CreateEditCommand(new TextCommand(this, obj => ShapesSheetEditor.toggleBullets())));
            }
        }

        /// <summary>
        /// Non-null only when the selection shares one bullet type and has no picture bullet, or
        /// shares the same picture bullet; since &amp;&amp; binds tighter than ||, a shared picture
        /// bullet alone is enough.
        /// </summary>
        public BaseBulletInfo<PredefinedBulletScheme> SelectedBullet
        {
            get
            {
                if (HasSameBulletType && !HasAnyPictureBullet || HasSamePictureBullet)
                {
                    return new BaseBulletInfo<PredefinedBulletScheme>(TextProps.getPredefinedBulletScheme());
                }

                return null;
            }
            set
            {
                // Applies a scheme only when it differs from the current one, so re-selecting the
                // highlighted gallery item does nothing.
                if (value?.ItemID != null && !value.ItemID.Equals(SelectedBullet?.ItemID))
                {
                    EditTextProps(() => ShapesSheetEditor.setPredefinedBulletScheme(value.ItemID));
                }
            }
        }

        /// <summary>
        /// The setter discards its value; the getter always reflects the formatting snapshot, and
        /// bullets change through SetPredefinedBulletScheme.
        /// </summary>
        public bool HasBullets
        {
            get => TextProps?.hasBullets() ?? false;
            set { }
        }

        public bool HasNumbering
        {
            get => TextProps?.hasNumbering() ?? false;
            set { }
        }
        #endregion

        #region Numbering

        public ICommand SetNumbering
        {
            get
            {
                return setNumbering ?? (setNumbering =
                    CreateEditCommand(new TextCommand(this, obj => ShapesSheetEditor.toggleNumbering())));
            }
        }

        /// <summary>
        /// Requires both a common numbering scheme and a common start number across the selection.
        /// </summary>
        private bool HasSameNumberingType => TextProps?.shouldSelectNumberingScheme() == true &&
                                             TextProps?.shouldSelectStartNumber() == true;

        /// <summary>
        /// Setting a different scheme keeps the selection's current NumberingStart.
        /// </summary>
        public BaseBulletInfo<NumberingScheme> SelectedNumberingBullet
        {
            get
            {
                if (HasSameNumberingType)
                {
                    return new BaseBulletInfo<NumberingScheme>(TextProps.getNumberingScheme());
                }

                return null;
            }
            set
            {
                if (value?.ItemID != null && !value.ItemID.Equals(SelectedNumberingBullet?.ItemID))
                {
                    EditTextProps(() => ShapesSheetEditor.setNumbering(value.ItemID, NumberingStart));
                }
            }
        }

        /// <summary>
        /// Falls back to 1 when the selection does not share one numbering scheme and start number.
        /// </summary>
        public int NumberingStart => HasSameNumberingType ? TextProps.getStartNumber() : 1;
        public int NumberingMax => ParagraphProperties.MAX_NUMBERING_VALUE;

        /// <summary>
        /// Percent units are reported whenever text editing is not active.
        /// </summary>
        public SpacingUnits BulletSizeType => IsEditingText ? TextProps.getBulletSizeType() : SpacingUnits.UNITS_PERCENTS;

        /// <summary>
        /// Null when bullet sizes differ across the selection.
        /// </summary>
        public float? BulletSize => HasSameBulletSize ? (float)TextProps.getBulletSize() : (float?)null;

        /// <summary>
        /// Null when bullet colours differ across the selection.
        /// </summary>
        public ColorItem BulletColor => HasSameBulletColor ? ToColorItem(TextProps?.getBulletColor()) : null;
        #endregion

        /// <summary>
        /// True only when the selection shares one alignment, since AlignmentType reports INVALID
        /// otherwise.
        /// </summary>
        public bool IsSameAlignment => AlignmentType != TextAlignment.INVALID;

        public TextAlignment AlignmentType
        {
            get => HasTextProps ? TextProps.getAlignmentType() : TextAlignment.INVALID;
            set
            {
                EditTextProps(() => ShapesSheetEditor.setTextAlignment(value));
            }
        }

        /// <summary>
        /// Requires a formatting snapshot and the editor's approval of another indent level.
        /// </summary>
        internal bool CanIncreaseIndent => HasTextProps && ShapesSheetEditor.canIncreaseIndentLevel();

        internal void IncreaseIndent()
        {
            // Indent changes go through EditText, so unlike formatting edits they do nothing when
            // no text editing session is active.
            EditText(() => ShapesSheetEditor.changeIndentLevel(1));
        }

        public bool CanDecreaseIndent => HasTextProps && ShapesSheetEditor.canDecreaseIndentLevel();

        internal void DecreaseIndent()
        {
            EditText(() => ShapesSheetEditor.changeIndentLevel(-1));
        }

        #region FontSize

        internal bool CanFontIncrease => HasTextProps;

        internal void FontIncrease()
        {
            EditTextProps(() => ShapesSheetEditor.increaseFontSize());
        }


        internal bool CanFontDecrease => HasTextProps;

        internal void FontDecrease()
        {
            EditTextProps(() => ShapesSheetEditor.decreaseFontSize());
        }

        #endregion


        public ICommand AlignCmd
        {
            get
            {
                return alignCmd ?? (alignCmd =
                    CreateEditCommand(new TextCommand(this, arg => ShapesSheetEditor.setTextAlignment(((TextAlignment)arg)))));
            }
        }

        /// <summary>
        /// True when the selection shares one start number.
        /// </summary>
        internal bool CanSetNumberingValue => HasTextProps && TextProps?.shouldSelectStartNumber() == true;

        /// <summary>
        /// Builds settings holding only what differs from the selection: a colour if it is not auto
        /// and not equal to BulletColor, the auto-colour flag otherwise, and a size if it differs
        /// by more than 0.009. Size 100.4 against a current 100 gives setSize(100) after
        /// truncation; 100.005 adds no size.
        /// </summary>
        private BulletSettings FromColorAndSize(ColorItem color, double? size, bool isAutoColor = false)
        {
            var setting = new BulletSettings();

            if (!isAutoColor)
            {
                if (color != null && !color.Equals(BulletColor))
                {
                    setting.setColor(ToDrawMLColor(color));
                }
            }
            else
            {
                setting.setAutoColor(true);
            }

            if (size.HasValue)
            {
                if (!BulletSize.HasValue || Math.Abs(size.Value - BulletSize.Value) > 0.009f)
                {
                    setting.setSize((int)size.Value);
                }
            }

            return setting;
        }

        /// <summary>
        /// Applies a full numbering change when the scheme or start number differs from the
        /// selection; otherwise sends only the colour and size changes, and nothing at all when
        /// there are none.
        /// </summary>
        internal void SetAdvancedNumbering(NumberingScheme? scheme,
            int startNumber,
            ColorItem color,
            bool isAutoColor,
            double? size)
        {
            var settings = FromColorAndSize(color, size, isAutoColor);

            // A null scheme always takes the settings-only path.
            if (scheme.HasValue && (scheme.Value != SelectedNumberingBullet?.ItemID || NumberingStart != startNumber))
            {
                EditTextProps(() => ShapesSheetEditor.setAdvancedNumbering(scheme.Value, startNumber, settings));
            }
            else
            {
                if (settings.hasSettings())
                {
                    EditTextProps(() => ShapesSheetEditor.setBulletSettings(settings));
                }
            }
        }

        /// <summary>
        /// Reads the whole image file into memory and applies it with its byte length and MIME
        /// type; only size is compared, no colour setting is produced.
        /// </summary>
        internal void SetBulletPicture(string path, string mime, double? size)
        {
            var bytes = File.ReadAllBytes(path);
            var length = (uint)bytes.Length;
            var setting = FromColorAndSize(null, size);

            EditTextProps(() => ShapesSheetEditor.setBulletPicture(bytes, length, mime, setting));
        }

        /// <summary>
        /// Decides between a new predefined scheme, a new custom symbol scheme, or only colour and
        /// size settings.
        /// </summary>
        internal void SetAdvancedPredefinedBullets(PredefinedBulletScheme? scheme,
            int? symbol,
            string font,
            ColorItem color,
            bool isAutoColor,
            double? size)
        {
            var settings = FromColorAndSize(color, size, isAutoColor);
            // A non-null scheme counts as changed when it differs from the current selection,
            // including when the selection has mixed bullets and SelectedBullet is null.
            var schemeChanged = scheme != null && !scheme.Equals(SelectedBullet?.ItemID);
            var isPredefined = schemeChanged && scheme != PredefinedBulletScheme.custom;
            // A custom bullet needs both a symbol and a font, and at least one of them must differ
            // from the current BulletChar or BulletFont; symbol 65 with the current font while
            // BulletChar is 66 qualifies.
            var isCustom = scheme == PredefinedBulletScheme.custom && symbol.HasValue && font != null && (symbol.Value != BulletChar || font != BulletFont);

            // Predefined takes precedence; when neither case applies newScheme is null and only
            // settings are sent.
            var newScheme = isPredefined ? new BulletScheme(scheme.GetValueOrDefault()) : isCustom ? new BulletScheme((uint)symbol.GetValueOrDefault(), font) : null;

            if (newScheme != null)
            {
                EditTextProps(() => ShapesSheetEditor.setBulletScheme(newScheme, settings));
            }
            else
            {
                if (settings.hasSettings())
                {
                    EditTextProps(() => ShapesSheetEditor.setBulletSettings(settings));
                }
            }
        }

        /// <summary>
        /// Returns whether the cursor moved, so the caller can let the key be handled elsewhere
        /// when it did not.
        /// </summary>
        public bool MoveLeftByCharacter()
        {
            return IsParagraphLTR ? MoveLeftByCharacterPrv() : MoveRightByCharacterPrv();
        }

        /// <summary>
        /// Treated as left-to-right whenever text editing is not active; otherwise the direction at
        /// Start decides.
        /// </summary>
        public bool IsParagraphLTR => !IsEditingText || ShapesSheetEditor?.getParagraphDirectionAtPosition(Start) == ParagraphDirection.LTR;

        /// <summary>
        /// A non-empty selection collapses to its Start and reports a move; an empty one moves back
        /// one character unless it is already at 0, where it returns false.
        /// </summary>
        private bool MoveLeftByCharacterPrv()
        {
            var pos1 = Start.getTextPosition();
            var pos2 = End.getTextPosition();

            if (pos1 == pos2)
            {
                if (pos1 > 0)
                {
                    MoveCursorBackward();
                    return true;
                }

                return false;
            }
            else
            {
                TextSelection = new TextSelectionRange(Start, Start);
                return true;
            }
        }

        public bool MoveRightByCharacter()
        {
            return IsParagraphLTR ? MoveRightByCharacterPrv() : MoveLeftByCharacterPrv();
        }

        /// <summary>
        /// A non-empty selection collapses to its End; an empty one moves forward only while it is
        /// below EditedText.Length - 1, so with 6 characters a cursor at 4 moves to 5 and one at 5
        /// returns false.
        /// </summary>
        private bool MoveRightByCharacterPrv()
        {
            var pos1 = Start.getTextPosition();
            var pos2 = End.getTextPosition();

            if (pos1 == pos2)
            {
                if (pos2 < EditedText.Length - 1)
                {
                    MoveCursorForward();
                    return true;
                }

                return false;
            }
            else
            {
                TextSelection = new TextSelectionRange(End, End);
                return true;
            }
        }

        /// <summary>
        /// Collapses to the line above Start and returns false when the mapping leaves the position
        /// unchanged, as on the first line.
        /// </summary>
        public bool MoveUpByLine()
        {
            if (ShapesSheetEditor == null || Start == null) return false;

            var newPos = ShapesSheetEditor.mapPositionToAnotherLine(Start, -1); // -1 => up
            if (newPos.getTextPosition() != Start.getTextPosition())
            {
                TextSelection = new TextSelectionRange(newPos, newPos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps from Start like MoveUpByLine and returns false when the position is unchanged.
        /// </summary>
        public bool MoveDownByLine()
        {
            if (ShapesSheetEditor == null || Start == null) return false;

            var newPos = ShapesSheetEditor.mapPositionToAnotherLine(Start, 1); // 1 => down
            if (newPos.getTextPosition() != Start.getTextPosition())
            {
                TextSelection = new TextSelectionRange(newPos, newPos);
                return true;
            }

            return false;
        }

        #region Edit Props

        /// <summary>
        /// Single entry point for formatting changes. keepHighliting is forwarded to EditText and
        /// only matters while text editing is active.
        /// </summary>
        protected void EditTextProps(Action action, bool keepHighliting = false)
        {
            // When the edit gate refuses, only the property notifications are raised, so bindings
            // re-read the unchanged values, and the action never runs.
            if (!BeginEditGate.TryPassEditGate())
            {
                OnTextPropsChanged();
                return;
            }
            // During text editing the change applies to the text selection; otherwise it applies
            // to the selected shapes, provided there is a formatting snapshot and the document is
            // editable.
            if (IsEditingText)
            {
                EditText(action, keepHighliting);
            }
            else if (HasTextProps)
            {
                // Outside text editing no selection event fires, only formatting and shape-change
                // notifications.
                action();
                OnTextPropsChanged();
                OnShapeChanged();
            }
        }

        /// <summary>
        /// Ignored outside text editing. Every call resets highlighting mode to keepHighliting,
        /// runs the action, then raises selection, formatting and shape notifications in that
        /// order, and finally re-reads whether the cursor sits in an empty bulleted paragraph.
        /// </summary>
        public void EditText(Action action, bool keepHighliting = false)
        {
            if (!IsEditingText) return;

            IsHighlighting = keepHighliting;

            action();
            OnTextSelectionChanged();
            OnTextPropsChanged();
            OnShapeChanged();
            WasOnEmptyBullet = ShapesSheetEditor.isSelectionInEmptyParagraphWithBullet();
        }

        /// <summary>
        /// Adapter used by TextCommand so a command argument reaches the action through the same
        /// gate and notifications.
        /// </summary>
        private void EditTextProps(Action<object> action, object arg)
        {
            EditTextProps(() => action(arg));
        }
        #endregion

        #region Font Color

        /// <summary>
        /// Last font colour used by the editor, converted for the colour picker.
        /// </summary>
        public ColorItem LastFontColor => ToColorItem(ShapesSheetEditor?.getLastUsedFontColor());

        public ColorItem FontColor
        {
            get => ToColorItem(TextProps?.getFontColor());
            set => SetFontColor(value);
        }

        /// <summary>
        /// Cached command that reapplies LastFontColor, enabled only when there is a formatting
        /// snapshot.
        /// </summary>
        public ICommand SetLastFontColorCmd
        {
            get
            {
                return setLastFontColorCmd ?? (setLastFontColorCmd =
                    CreateEditCommand(new DelegateCommand(
                        _ => SetFontColor(LastFontColor),
                        _ => HasTextProps)));
            }
        }

        /// <summary>
        /// A null colour is ignored.
        /// </summary>
        private void SetFontColor(ColorItem fontColor)
        {
            if (fontColor == null) return;
            EditTextProps(() => ShapesSheetEditor.setFontColor(ToDrawMLColor(fontColor)));
        }
        #endregion

        #region Highlight Color

        /// <summary>
        /// Set by the view; when true, clicks place the cursor at the nearer word boundary instead
        /// of the exact hit position.
        /// </summary>
        public bool HasTextSelectionHandleThumbs { get; set; }

        /// <summary>
        /// Highlighting mode: when set without a multi-character selection, the next drag selection
        /// gets highlighted in StopSelection. Each change notifies IsHighlightingButtonChecked.
        /// </summary>
        public bool IsHighlighting
        {
            get => isHighlighting;
            set
            {
                isHighlighting = value;
                NotifyPropertyChanged(nameof(IsHighlightingButtonChecked));
            }
        }

        /// <summary>
        /// The setter discards its value so a toggle button bound to it cannot change the mode
        /// directly.
        /// </summary>
        public bool IsHighlightingButtonChecked { get => IsHighlighting; set { } }

        /// <summary>
        /// Switches the selected shape while keeping text editing. An active session is ended and
        /// committed first; then shapes are cleared and selectAction picks the new one.
        /// </summary>
        public void SelectSilently(Action selectAction, bool wasEditingText, Point point, int hitCount)
        {
            if (wasEditingText)
            {
                ShapesSheetEditor.endTextEditing();
                ShapesSheetEditor.commitChanges();
                TextAnchor = 0;
            }
            ShapesSheetEditor.clearShapeSelection();
            selectAction();

            // A fresh session goes through StartTextEditing with a (0,0) point; a resumed one
            // reopens the transaction and editing directly, which skips the TextSelected event and
            // IsEditingText notification, and places the cursor using hitCount.
            if (!wasEditingText)
            {
                StartTextEditing(new Point());
            }
            else
            {
                ShapesSheetEditor.beginChanges();
                ShapesSheetEditor.startTextEditing();
                PositionCursor(point, hitCount);
            }
        }

        private Color lastUsedHighlightColor = Color.FromArgb(255, 255, 255, 0);

        public Color LastUsedHighlightColor
        {
            get => lastUsedHighlightColor;
            set => SetProperty(ref lastUsedHighlightColor, value);
        }

        public Color SelectedHighlightColor
        {
            get => selectedHighlightColor;
            set => SetProperty(ref selectedHighlightColor, value);
        }

        /// <summary>
        /// Cached command: records the colour, then highlights immediately when there is a range or
        /// the shapes themselves are selected; with only a cursor it arms highlighting mode and
        /// hides any open context menu.
        /// </summary>
        public ICommand SetHighlightColorCmd
        {
            get
            {
                return setHighlightColorCmd ?? (setHighlightColorCmd =
                    CreateEditCommand(new DelegateCommand(
                        arg =>
                        {
                            // The argument must be a boxed Color, otherwise the unboxing cast
                            // throws.
                            LastUsedHighlightColor = (Color)arg;

                            if (HasMultiCharTextSelection || !IsEditingText)
                            {
                                EditTextProps(SetHighlightColor);
                            }
                            else
                            {
                                IsHighlighting = true;

                                if (ContextPopupService.IsContextMenuVisible)
                                {
                                    ContextPopupService.HidePopup();
                                }
                            }
                        })));
            }
        }

        /// <summary>
        /// While editing, a collapsed range is passed along: at End unless the anchor is at End, in
        /// which case at Start. Outside editing the editor's selection is used.
        /// </summary>
        private void SetHighlightColor()
        {
            TextSelectionRange currentSelection = null;
            if (IsEditingText)
            {
                var pos = TextAnchor != End.getTextPosition() ? End : Start;
                currentSelection = new TextSelectionRange(pos, pos);
            }

            // Transparent means removal rather than applying a transparent highlight.
            if (LastUsedHighlightColor == Colors.Transparent)
            {
                if (currentSelection != null)
                {
                    ShapesSheetEditor.removeHighlight(currentSelection);
                }
                else
                {
                    ShapesSheetEditor.removeHighlight();
                }
                return;
            }

            var drawColor = DrawMLColor.createFromColor(LastUsedHighlightColor.ToLibraryColor());

            if (currentSelection != null)
            {
                ShapesSheetEditor.setHighlight(drawColor, currentSelection);
            }
            else
            {
                ShapesSheetEditor.setHighlight(drawColor);
            }
        }

        #endregion

        #region Font Name

        /// <summary>
        /// Falls back to a fixed font name when there is no formatting snapshot.
        /// </summary>
        public string FontName
        {
            get => TextProps?.getActualFontName() ?? "Calibri";
            set => EditTextProps(() => ShapesSheetEditor.setFont(value));
        }

        #endregion

        #region Font Size

        /// <summary>
        /// Reads 12 without a snapshot. Writes are dropped when there is no snapshot, the value is
        /// not positive, or it differs by 0.09 or less: from 12, 12.05 is ignored and 12.5 runs
        /// SetFontSize.
        /// </summary>
        public float FontSize
        {
            get => TextProps?.getFontSize() ?? 12;
            set
            {
                if (HasTextProps && value > 0 && Math.Abs(FontSize - value) > 0.09)
                {
                    SetFontSize.Execute(value);
                }
            }
        }

        public ICommand FontIncreaseCmd
        {
            get
            {
                return fontIncreaseCmd ?? (fontIncreaseCmd =
                    CreateEditCommand(new TextCommand(this,
                        _ => FontIncrease(),
                        _ => CanFontIncrease)));
            }
        }

        public ICommand FontDecreaseCmd
        {
            get
            {
                return fontDecreaseCmd ?? (fontDecreaseCmd =
                    CreateEditCommand(new TextCommand(this,
                        _ => FontDecrease(),
                        _ => CanFontDecrease)));
            }
        }

        /// <summary>
        /// Cached command; its argument must be a boxed float, as the cast in the action unboxes
        /// exactly that type.
        /// </summary>
        public ICommand SetFontSize
        {
            get
            {
                return setFontSize ?? (setFontSize =
                    CreateEditCommand(new TextCommand(this, arg => ShapesSheetEditor.setFontSize((float)arg))));
            }
        }

        #endregion

        /// <summary>
        /// Every assignment, even of the same object, re-raises HasTextProps and the full
        /// TEXT_PROPS_NAMES set.
        /// </summary>
        private TextSelectionProperties TextProps
        {
            get => textProps;
            set
            {
                textProps = value;
                NotifyPropertyChanged(nameof(HasTextProps));
                OnTextPropsChanged();
            }
        }

        /// <summary>
        /// Requires both a formatting snapshot and an editable document, so it turns false for
        /// read-only documents even with a selection.
        /// </summary>
        public bool HasTextProps => TextProps != null && CanEditDocumentF();

        public Func<Boolean> CanEditDocumentF { get; }

        public Boolean CanEditDocument => CanEditDocumentF();

        public ThemeColorsViewModel ThemeColorsViewModel => Implementer?.ThemeColorsViewModel;

        private ColorItem BulletPreviewColor => GetPreviewBulletColor(BulletColor);
        /// <summary>
        /// Null or white colours preview as black; any other colour is used unchanged.
        /// </summary>
        public static ColorItem GetPreviewBulletColor(ColorItem color)
        {
            return (color == null || color.Equals(WHITE) ? BULLET_DEFAULT_COLOR : color);
        }

        /// <summary>
        /// Colour-derived state is refreshed only when there is a snapshot, so
        /// SelectedHighlightColor keeps its previous value otherwise.
        /// </summary>
        protected virtual void OnTextPropsChanged()
        {
            foreach (var propName in TEXT_PROPS_NAMES)
            {
                NotifyPropertyChanged(propName);
            }

            if (HasTextProps)
            {
                UpdateColorTextProperties();
            }
        }

        /// <summary>
        /// These flags all read the formatting snapshot and default to false without one.
        /// </summary>
        public bool HasAnyPictureBullet => TextProps?.hasBulletPicture() ?? false;
        public bool HasSamePictureBullet => TextProps?.hasSameBulletPicture() ?? false;
        public bool HasSameBulletColor => TextProps?.selectionHasSameBulletColor() ?? false;
        public bool HasSameBulletType => TextProps?.shouldSelectBulletType() ?? false;
        public bool HasSameBulletSize => TextProps?.selectionHasSameBulletSize() ?? false;
        public bool HasSameCustomBullet => TextProps?.hasSameCustomBullet() ?? false;
        public int BulletChar => TextProps?.getBulletChar() ?? 0;

        /// <summary>
        /// Empty font names are reported as null so callers compare against null only.
        /// </summary>
        public string BulletFont
        {
            get
            {
                var font = TextProps?.getBulletFont();
                return font == null || string.IsNullOrEmpty(font) ? null : font;
            }
        }

        /// <summary>
        /// Selection without a highlight reports Transparent, the same value SetHighlightColor
        /// treats as removal.
        /// </summary>
        private void UpdateColorTextProperties()
        {
            SelectedHighlightColor = TextProps.hasHighlight()
                ? ToWindowsColor(TextProps.getHighlightColor())
                : Colors.Transparent;
        }

        private Color ToWindowsColor(DrawMLColor c)
        {
            return ToColorItem(c).Color;
        }

        /// <summary>
        /// Null when there is no sheet editor.
        /// </summary>
        private string EditedText => (string)ShapesSheetEditor?.getEditedText();

        /// <summary>
        /// Colours the shared preview caches were last built with; static, so they track whichever
        /// instance rebuilt the caches last.
        /// </summary>
        private static ColorItem LastBulletColor;
        private static ColorItem LastNumberingColor;

        #region Text Editing

        public bool IsEditingText => ShapesSheetEditor?.isEditingText() ?? false;

        /// <summary>
        /// True when either the fill editor or the line fill editor has an open transaction.
        /// </summary>
        public bool IsPerformingTextChanges => ShapesSheetEditor?.getTextFillEditor()?.isPerformingChanges() == true || ShapesSheetEditor?.getTextLineFillEditor()?.isPerformingChanges() == true;

        /// <summary>
        /// Starts editing, then places the cursor at the hit point or, with touch handles, at the
        /// nearest word boundary.
        /// </summary>
        public void StartTextEditing(Point hitPoint)
        {
            Log.WriteDebug(TAG, "Start Text Editing");

            StartTextEditing();

            if (HasTextSelectionHandleThumbs)
            {
                PositionCursorOnWord(hitPoint);
            }
            else
            {
                PositionCursor(hitPoint);
            }
        }

        /// <summary>
        /// Uses a fixed far point (10000, 10000) as the hit point; where the cursor lands is
        /// decided by getTextPositionFromPoint.
        /// </summary>
        public void StartTextEditingAtEnd()
        {
            StartTextEditing(new Point(10000, 10000));
        }

        /// <summary>
        /// Word start indices from WORDS_REGEX, recomputed from the current text on every
        /// enumeration.
        /// </summary>
        private IEnumerable<int> Words =>
            WORDS_REGEX.Value.Matches(EditedText).Cast<Match>().Select(m => m.Index);

        public void StartTextEditing(TextCursorPosition start, TextCursorPosition end)
        {
            StartTextEditing(new TextSelectionRange(start, end));
        }

        /// <summary>
        /// The range is assigned after editing starts and goes through the validating setter, so an
        /// out-of-range value leaves the cursor at 0.
        /// </summary>
        public void StartTextEditing(TextSelectionRange range)
        {
            StartTextEditing();
            TextSelection = range;
        }

        /// <summary>
        /// Does nothing without an editor, while already editing (both logged), or when the editor
        /// refuses text editing.
        /// </summary>
        public void StartTextEditing()
        {
            if (ShapesSheetEditor == null)
            {
                Log.WriteRelease(TAG, "Could not start text editing - sheet editor is null!");
                return;
            }

            if (IsEditingText)
            {
                Log.WriteRelease(TAG, "Could not start text editing - already editing text!");
                return;
            }

            if (!CanEditText)
            {
                return;
            }

            // The transaction opens before startTextEditing so edits made during the session
            // belong to it.
            BeginChanges();

            ShapesSheetEditor.startTextEditing();
            // Sets the cursor on the editor directly, bypassing the TextSelection setter, so
            // TextAnchor and TextProps are not refreshed here.
            ShapesSheetEditor.setTextSelection(new TextSelectionRange(new TextCursorPosition(0), new TextCursorPosition(0)));

            TextSelected?.Invoke(this, EventArgs.Empty);
            NotifyCrop();
            NotifyPropertyChanged(nameof(IsEditingText));
        }

        /// <summary>
        /// Crop availability depends on editing state, so these are re-raised when editing starts
        /// or stops.
        /// </summary>
        public void NotifyCrop()
        {
            NotifyPropertyChanged(nameof(CanCrop));
            NotifyPropertyChanged(nameof(CanCropToShape));
            NotifyPropertyChanged(nameof(AnyCropAvailable));
        }

        /// <summary>
        /// Ignored when not editing.
        /// </summary>
        public void StopTextEditing()
        {
            if (!IsEditingText) return;

            // A pending IME composition is completed before editing ends so its text is part of
            // the committed change.
            RequestCompleteComposition();
            ShapesSheetEditor?.endTextEditing();
            CommitChanges();
            IsHighlighting = false;
            TextAnchor = 0;

            // After editing, the snapshot describes the selected shape, or becomes null when no
            // shape remains selected.
            TextProps = ShapesSheetEditor?.hasSelectedShape() == true ? ShapesSheetEditor.getTextSelectionProperties() : null;
            OnTextUnselected(EventArgs.Empty);
            NotifyCrop();
            NotifyPropertyChanged(nameof(IsEditingText));
        }
        #endregion

        public bool HasSelectedShape => ShapesSheetEditor?.hasSelectedShape() ?? false;

        /// <summary>
        /// Requires a selected shape, an applicable crop mode and an editable document.
        /// </summary>
        public virtual bool CanCrop => HasSelectedShape && ShapesSheetEditor.isCropModeApplicable() && CanEditDocumentF();
        public bool CanCropToShape => HasSelectedShape && ShapesSheetEditor.isCropToShapeApplicable() && CanEditDocumentF();

        public virtual bool AnyCropAvailable => CanCrop || CanCropToShape;

        /// <summary>
        /// A triple hit selects the paragraph and a double hit the word at the current cursor;
        /// other counts position the cursor at the point.
        /// </summary>
        public void PositionCursor(Point point, int hitCount)
        {
            if (hitCount == 3)
            {
                SelectParagraph();
            }
            else if (hitCount == 2)
            {
                SelectWord();
            }
            else if (HasTextSelectionHandleThumbs)
            {
                PositionCursorOnWord(point);
            }
            else
            {
                PositionCursor(point);
            }
        }

        /// <summary>
        /// Ignored outside text editing; a pending composition is completed before the cursor
        /// moves.
        /// </summary>
        internal void PositionCursor(Point hitPoint)
        {
            if (!IsEditingText || ShapesSheetEditor == null) return;

            RequestCompleteComposition();

            var pos = ShapesSheetEditor.getTextPositionFromPoint(hitPoint, true);
            TextSelection = new TextSelectionRange(pos, pos);
        }

        /// <summary>
        /// Finds the word under the hit point and collapses to the nearer of its ends.
        /// </summary>
        private void PositionCursorOnWord(Point hitPoint)
        {
            if (!IsEditingText || ShapesSheetEditor == null) return;

            RequestCompleteComposition();

            var textPos = ShapesSheetEditor.getTextPositionFromPoint(hitPoint, true).getTextPosition();
            var r = ShapesSheetEditor.getWordSelectionRangeForPosition(new TextCursorPosition(textPos));

            var startPos = r.getStartCursor().getTextPosition();
            var endPos = r.getEndCursor().getTextPosition();

            int pos;
            // Ties go to the word start: in a word 10..15 a hit at 13 lands on 15 and one at 12 on
            // 10; in 10..14 a hit at 12 is equally distant and lands on 10.
            if (Math.Abs(textPos - startPos) > Math.Abs(textPos - endPos))
            {
                pos = endPos;
            }
            else
            {
                pos = startPos;
            }

            TextSelection = new TextSelectionRange(new TextCursorPosition(pos), new TextCursorPosition(pos));
        }

        /// <summary>
        /// Runs func as its own committed change outside text editing. The selection is saved,
        /// editing ended and committed, a fresh transaction holds func's work and is committed,
        /// then a new transaction and editing session start and the saved range is restored.
        /// </summary>
        public R ChangeTextShapeProperty<R>(Func<R> func)
        {
            var range = TextSelection;
            ShapesSheetEditor?.endTextEditing();
            ShapesSheetEditor?.commitChanges();
            ShapesSheetEditor?.beginChanges();
            R result = func();
            ShapesSheetEditor?.commitChanges();
            ShapesSheetEditor?.beginChanges();
            ShapesSheetEditor?.startTextEditing();
            ShapesSheetEditor?.setTextSelection(range);
            return result;
        }

        /// <summary>
        /// Raises CompleteComposition for the IME layer to finish any pending composition.
        /// </summary>
        public void RequestCompleteComposition()
        {
            CompleteComposition?.Invoke();
        }

        public void RequestTextChanged()
        {
            TextChanged?.Invoke();
        }

        /// <summary>
        /// Requires text editing and a non-empty selection; CanCutText also needs an editable
        /// document.
        /// </summary>
        public bool CanCopyText => IsEditingText && !ShapesSheetEditor.getTextSelection().isEmpty();

        public bool CanCutText => CanCopyText && CanEditDocumentF();

        #region ITextEditor

        public event Action TextChanged;
        public event Action CompleteComposition;

        /// <summary>
        /// Reports 0 outside text editing.
        /// </summary>
        public int GetTextLength()
        {
            return IsEditingText ? ShapesSheetEditor.getEditedText().Length : 0;
        }

        /// <summary>
        /// Returns the characters between the two positions; positions outside the text make
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public string GetText(int startTextPosition, int endTextPosition)
        {
            return IsEditingText ? ((string)ShapesSheetEditor.getEditedText()).Substring(startTextPosition, endTextPosition - startTextPosition) : string.Empty;
        }

        /// <summary>
        /// IME entry point. A non-empty valid range is replaced; otherwise the cursor moves to
        /// start when it is non-negative and the text is inserted there, e.g. start 4, end 4, "x"
        /// inserts "x" at 4. The composition range is reported afterwards in both cases.
        /// </summary>
        public void ReplaceText(int start, int end, string newText, int compositionStart, int compositionEnd)
        {
            if (!IsEditingText) return;

            if (start < end && start >= 0 && end >= 0)
            {
                ReplaceText(start, end, newText);
            }
            else
            {
                if (start >= 0)
                {
                    var pos = new TextCursorPosition(start);
                    TextSelection = new TextSelectionRange(pos, pos);
                }

                if (newText.Length > 0)
                {
                    InsertText(newText);
                }
            }

            OnTextCompositionChanged(compositionStart, compositionEnd);
        }

        public ITextEditor IMETextEditor => this;

        /// <summary>
        /// Outside an editor the IME sees an empty selection at 0.
        /// </summary>
        public TextSelection IMETextSelection
        {
            get =>
                ShapesSheetEditor == null ? new TextSelection(0, 0) : new TextSelection(Start.getTextPosition(), End.getTextPosition());
            set
            {
                var start = value.Start;
                var end = value.End;
                var cursor1 = new TextCursorPosition(start);
                var cursor2 = new TextCursorPosition(end);
                var len = EditedText.Length;

                // Both ends must be strictly below the text length here, tighter than the
                // TextSelection setter, which also accepts the length itself.
                if (start >= 0 && start < len && end >= 0 && end < len && start <= end)
                {
                    TextSelection = new TextSelectionRange(cursor1, cursor2);
                }
            }
        }

        /// <summary>
        /// Ends drag suppression; if highlighting mode is armed and the drag produced a range, the
        /// highlight is applied with highlighting mode kept on.
        /// </summary>
        public void StopSelection()
        {
            DisableSelectionChanges = false;

            if (IsHighlighting && Start.getTextPosition() != End.getTextPosition())
            {
                EditText(() => SetHighlightColor(), true);
            }
        }

        /// <summary>
        /// Raises a property change when the value changes.
        /// </summary>
        public bool DisableSelectionChanges
        {
            get => disableSelectionChanges;
            set => SetProperty(ref disableSelectionChanges, value);
        }

        public bool CanExecuteSetFontSettings => HasTextProps && CanEditDocumentF();

        public void OpenFontPropertiesDialog()
        {
            new FontSettingsDialog(this).ShowDialog();
        }

        /// <summary>
        /// Applies a font dialog's choices as one character-formatting change that includes only
        /// the values differing from the current selection.
        /// </summary>
        public void SetFontSettings(
            string fontName,
            float fontSize,
            ColorItem fontColor,
            bool bold,
            bool italic,
            bool underline,
            bool strikethrough,
            bool subscript,
            bool superscript)
        {
            EditTextProps(() =>
            {
                // Starts empty; each setter below adds one property, so unchanged properties are
                // left as they are on mixed selections.
                var charProps = new CharacterProperties(0);

                if (!string.IsNullOrEmpty(fontName) && !fontName.Equals(FontName))
                {
                    charProps.setFont(fontName, ShapesSheetEditor.getFontManager());
                }

                if (Math.Abs(fontSize - FontSize) > 0.09f)
                {
                    charProps.setFontSizeInPoints(fontSize);
                }

                // Compares against the current colour; an equal colour is not reapplied.
                if (!fontColor.Equals(FontColor))
                {
                    charProps.setFontColor(ToDrawMLColor(fontColor));
                }

                if (bold != IsBold)
                {
                    charProps.setBold(bold);
                }

                if (italic != IsItalic)
                {
                    charProps.setItalic(italic);
                }

                if (underline != IsUnderline)
                {
                    charProps.setUnderline(underline ? UnderlineStyle.US_sng : UnderlineStyle.US_none);
                }

                if (strikethrough != IsStrikethrough)
                {
                    charProps.setStrikethrough(strikethrough ? StrikeStyle.SS_sngStrike : StrikeStyle.SS_noStrike);
                }

                // Subscript wins when both flags are set, and clearing both sets baseline 0: with
                // subscript currently on, unchecking both resets the baseline.
                if (subscript != IsSubscript || superscript != IsSuperscript)
                {
                    charProps.setBaseline(
                        subscript
                            ? CharacterProperties.SUBSCRIPT_BASELINE
                            : superscript
                                ? CharacterProperties.SUPERSCRIPT_BASELINE
                                : 0);
                }

                ShapesSheetEditor.setCharacterFormatting(charProps);
            });
        }
        #endregion

        #region Paragraphs

        /// <summary>
        /// Paragraph step above Start, used for moving and extending upward.
        /// </summary>
        private TextCursorPosition PreviousParagraph => ShapesSheetEditor.movePositionBackwardsByParagraph(Start);

        private TextCursorPosition NextParagraph => ShapesSheetEditor.movePositionForwardByParagraph(End);

        /// <summary>
        /// Start of the paragraph containing End, found by moving backwards from End.
        /// </summary>
        private TextCursorPosition ParagraphStart => ShapesSheetEditor.movePositionBackwardsByParagraph(End);

        /// <summary>
        /// Passes true to the forward move; paired with ParagraphStart to select the whole
        /// paragraph.
        /// </summary>
        private TextCursorPosition AfterParagraphEnd => ShapesSheetEditor.movePositionForwardByParagraph(Start, true);

        internal void MoveUpByParagraph()
        {
            var newPos = PreviousParagraph;
            TextSelection = new TextSelectionRange(newPos, newPos);
        }

        internal void MoveDownByParagraph()
        {
            var newPos = NextParagraph;
            TextSelection = new TextSelectionRange(newPos, newPos);
        }

        internal void SelectUpByParagraph()
        {
            SetTextSelection(new TextCursorPosition(TextAnchor), PreviousParagraph);
        }

        internal void SelectDownByParagraph()
        {
            SetTextSelection(new TextCursorPosition(TextAnchor), NextParagraph);
        }

        /// <summary>
        /// Selects from the paragraph start to the position produced after its end; used for triple
        /// hits.
        /// </summary>
        internal void SelectParagraph()
        {
            SetTextSelection(ParagraphStart, AfterParagraphEnd);
        }

        #endregion

        /// <summary>
        /// Argument must be a boxed TextAlignment; applied through EditTextProps like other
        /// formatting.
        /// </summary>
        public void Align(object arg)
        {
            EditTextProps(() => ShapesSheetEditor.setTextAlignment((TextAlignment)arg));
        }

        /// <summary>
        /// True only while editing with a non-empty range.
        /// </summary>
        public bool HasMultiCharTextSelection => IsEditingText && Start.getTextPosition() != End.getTextPosition();
        /// <summary>
        /// True while editing whenever the selection is collapsed, that is, when Start equals End.
        /// </summary>
        public bool HasSingleCharTextSelection => IsEditingText && Start.getTextPosition() == End.getTextPosition();

        public bool IsSameIndentation => HasTextProps && TextProps.isSameIndentation();

        /// <summary>
        /// Delegate shape for editor methods that return a range through two ref arguments.
        /// </summary>
        private delegate void ActionRefRef<T, R>(ref T item1, ref R item2);

        /// <summary>
        /// Both values start at 0 and are filled by the editor call.
        /// </summary>
        private (float, float) GetMinMax(ActionRefRef<float, float> action)
        {
            float min = 0f;
            float max = 0f;
            action(ref min, ref max);
            return (min, max);
        }

        /// <summary>
        /// Each of these properties calls the editor again and keeps one half of the pair.
        /// </summary>
        public float MinIndent => GetMinMax(ShapesSheetEditor.getIndentationRangeInPoints).Item1;
        public float MaxIndent => GetMinMax(ShapesSheetEditor.getIndentationRangeInPoints).Item2;
        public float MinSpacingPoints => GetMinMax(ShapesSheetEditor.getSpacingRangeInPoints).Item1;
        public float MaxSpacingPoints => GetMinMax(ShapesSheetEditor.getSpacingRangeInPoints).Item2;
        public float MinSpacingLines => GetMinMax(ShapesSheetEditor.getSpacingRangeInLines).Item1;
        public float MaxSpacingLines => GetMinMax(ShapesSheetEditor.getSpacingRangeInLines).Item2;

        public float SpecialIndentation => HasTextProps ? TextProps.getSpecialParagraphIndentationValue() : 0;
        public float Indentation => HasTextProps ? TextProps.getIndentation() : 0;
        public bool IsSameSpecialIndentation => HasTextProps && TextProps.isSameSpecialParagraphIndentation();
        public SpecialIndentationTypes SpecialIndent => HasTextProps ? TextProps.getSpecialParagraphIndentationType() : SpecialIndentationTypes.NONE;

        public SpacingUnits LineSpacingType => HasTextProps ? TextProps.getLineSpacingType() : SpacingUnits.UNITS_PERCENTS;
        public bool IsSameLineSpacing => HasTextProps && TextProps.isSameLineSpacing();
        public float LineSpacing => HasTextProps ? TextProps.getLineSpacing() : 0;

        /// <summary>
        /// Reports 0 unless the selection shares one line spacing measured in percent, so no
        /// LineSpacingItems entry is checked for mixed or point-based spacing.
        /// </summary>
        public float LineSpacingPercent
        {
            get => IsSameLineSpacing && LineSpacingType == SpacingUnits.UNITS_PERCENTS ? LineSpacing : 0;
            set => EditTextProps(() => ShapesSheetEditor.setLineSpacing(value, SpacingUnits.UNITS_PERCENTS));
        }

        public bool IsSameLineSpacingBefore => HasTextProps && TextProps.isSameSpacingBefore();
        public float LineSpacingBefore => HasTextProps ? TextProps.getSpacingBefore() : 0;
        public bool IsSameLineSpacingAfter => HasTextProps && TextProps.isSameSpacingAfter();
        public float LineSpacingAfter => HasTextProps ? TextProps.getSpacingAfter() : 0;

        /// <summary>
        /// Paragraph dialogs apply their result through EditTextProps, like any other formatting.
        /// </summary>
        public void SetParagraphProperties(ParagraphProperties props)
        {
            EditTextProps(() => ShapesSheetEditor?.setParagraphFormatting(props));
        }

        public bool CanExecuteSetParagraphSettings => HasTextProps && CanEditDocumentF();

        /// <summary>
        /// Reassigns the editor's current range through the setter to rerun its validation and
        /// notifications.
        /// </summary>
        public void UpdateTextSelection()
        {
            TextSelection = ShapesSheetEditor?.getTextSelection();
        }

        /// <summary>
        /// Only while editing text; a null display text uses the overload without one.
        /// </summary>
        public void AddTextHyperlink(Hyperlink hyperlink, string textToDisplay)
        {
            EditText(() =>
            {
                if (textToDisplay != null)
                {
                    ShapesSheetEditor.addTextHyperlink(hyperlink, textToDisplay);
                }
                else
                {
                    ShapesSheetEditor.addTextHyperlink(hyperlink);
                }
            });
        }

        public void RemoveTextHyperlink()
        {
            EditText(() => ShapesSheetEditor.removeTextHyperlink());
        }

        private const double BulletPreviewSizeAtDefaultDpi = 76;

        /// <summary>
        /// Preview edge in pixels scaled by DPI and truncated: a scale of 1.5 gives 114, 1.25 gives
        /// 95.
        /// </summary>
        private int BulletPreviewSize => (int)(BulletPreviewSizeAtDefaultDpi * UIHelper.GetCurrentDPIScaleFactor());

        /// <summary>
        /// Unknown schemes yield the default tuple, so their title and description are null.
        /// </summary>
        private static string TT(PredefinedBulletScheme scheme) => BULLETS_INFO.FirstOrDefault(s => s.bullet == scheme).title;
        private static string TD(PredefinedBulletScheme scheme) => BULLETS_INFO.FirstOrDefault(s => s.bullet == scheme).description;

        /// <summary>
        /// Null without a formatting snapshot; otherwise rebuilds the cache if the preview colour
        /// changed and returns the gallery, with the custom preview in the last slot when the
        /// editor asks for it.
        /// </summary>
        public IEnumerable<BaseBulletInfo<PredefinedBulletScheme>> Bullets
        {
            get
            {
                if (!HasTextProps)
                {
                    return null;
                }

                CheckBulletsColorCache(BulletPreviewColor);
                return GetBulletsPrv(BulletPreviewColor, HasCustomPreview);
            }
        }

        /// <summary>
        /// A different non-null colour clears the bullet cache. A null colour never clears it, but
        /// it is recorded, so the next non-null colour does clear it.
        /// </summary>
        private static void CheckBulletsColorCache(ColorItem color)
        {
            if (color != null && color.Color != LastBulletColor?.Color)
            {
                BulletsCache.Clear();
            }

            LastBulletColor = color;
        }

        /// <summary>
        /// Renders at most once per scheme while cached; a null render is stored and retried on the
        /// next request. The key ignores colour, so callers clear the cache when colour or start
        /// number changes.
        /// </summary>
        private ImageSource ImageFromBulletScheme<T>(T scheme, ColorItem color, Dictionary<T, ImageSource> dict, Func<T, DrawMLColor, int, SkBitmapWrapper> func) where T : Enum
        {
            if (!dict.ContainsKey(scheme) || dict[scheme] == null)
            {
                dict[scheme] = func(
                    scheme,
                    ToDrawMLColor(color),
                    BulletPreviewSize)?.ToImageSource();
            }

            return dict[scheme];
        }

        private BaseBulletInfo<PredefinedBulletScheme> FromBulletScheme(PredefinedBulletScheme scheme, ColorItem color)
        {
            return new BaseBulletInfo<PredefinedBulletScheme>(
                scheme,
                ImageFromBulletScheme(scheme, color, BulletsCache, (s, drawMLColor, size) => ShapesSheetEditor?.previewBullet(new BulletScheme(s), drawMLColor, size, size)),
                TT(scheme),
                TD(scheme));
        }

        /// <summary>
        /// Symbol previews are rendered on every call and never cached.
        /// </summary>
        private BaseBulletInfo<PredefinedBulletScheme> FromBulletSymbol(int symbol, string font, ColorItem color)
        {
            const int scheme = (int)PredefinedBulletScheme.no_bullet;    // A hack
            return new BaseBulletInfo<PredefinedBulletScheme>(
                (PredefinedBulletScheme)scheme,
                ShapesSheetEditor?.previewBullet(new BulletScheme((uint)symbol, font),
                    color == null ? null : ToDrawMLColor(color),
                    BulletPreviewSize,
                    BulletPreviewSize)?.ToImageSource());
        }

        /// <summary>
        /// Preview of the selection's own custom bullet, rendered on every call.
        /// </summary>
        private BaseBulletInfo<PredefinedBulletScheme> FromCustomPreview()
        {
            const int scheme = (int)PredefinedBulletScheme.no_bullet;    // A hack

            return new BaseBulletInfo<PredefinedBulletScheme>(
                (PredefinedBulletScheme)scheme,
                ShapesSheetEditor?.previewCustomBulletForSelection(BulletPreviewSize, BulletPreviewSize)?.ToImageSource());
        }

        /// <summary>
        /// With both a symbol and a font, the last gallery slot shows that symbol; otherwise the
        /// usual gallery is returned.
        /// </summary>
        public IEnumerable<BaseBulletInfo<PredefinedBulletScheme>> GetBullets(ColorItem color, int? symbol, string font, bool hasCustomPreview)
        {
            CheckBulletsColorCache(color);
            return (!symbol.HasValue || font == null) ?
                GetBulletsPrv(color, hasCustomPreview) :
                AllButLast(color).Append(FromBulletSymbol(symbol.Value, font, color));
        }

        /// <summary>
        /// Reverse, skip one and reverse again drops the last scheme, so the eight schemes become
        /// seven.
        /// </summary>
        private IEnumerable<BaseBulletInfo<PredefinedBulletScheme>> AllButLast(ColorItem color)
        {
            return BulletsList.Value.Reverse().Skip(1).Reverse().Select(scheme => FromBulletScheme(scheme, color));
        }

        private bool HasCustomPreview => ShapesSheetEditor?.shouldPreviewCustomBulletForSelection() ?? false;

        /// <summary>
        /// Without a custom preview all eight schemes are shown; with one, seven schemes plus the
        /// custom preview.
        /// </summary>
        private IEnumerable<BaseBulletInfo<PredefinedBulletScheme>> GetBulletsPrv(ColorItem color, bool hasCustomPreview)
        {
            return !hasCustomPreview ?
                BulletsList.Value.Select(scheme => FromBulletScheme(scheme, color)) :
                AllButLast(color).Append(FromCustomPreview());
        }

        private static string TT(NumberingScheme scheme) => NUMBERINGS_INFO.FirstOrDefault(s => s.numbering == scheme).title;
        private static string TD(NumberingScheme scheme) => NUMBERINGS_INFO.FirstOrDefault(s => s.numbering == scheme).description;

        /// <summary>
        /// Null without a formatting snapshot; otherwise uses the preview colour and the
        /// selection's start number.
        /// </summary>
        public IEnumerable<BaseBulletInfo<NumberingScheme>> NumberingBullets => HasTextProps ? GetNumberingBullets(BulletPreviewColor, NumberingStart) : null;

        public IEnumerable<BaseBulletInfo<NumberingScheme>> GetNumberingBullets(ColorItem color, int startNumber)
        {
            // A change of colour or start number clears the cache: going from start number 1 to 3
            // re-renders every preview with 3.
            if (color?.Color != LastNumberingColor?.Color || startNumber != LastBulletStartNumber)
            {
                NumberingCache.Clear();
            }

            LastNumberingColor = color;
            LastBulletStartNumber = startNumber;

            return NumberingList.Value.Select(scheme => FromNumberingBulletScheme(scheme, color, startNumber));
        }

        /// <summary>
        /// The render lambda uses the captured scheme and startNumber; cached images are valid
        /// because GetNumberingBullets clears the cache when the start number changes.
        /// </summary>
        private BaseBulletInfo<NumberingScheme> FromNumberingBulletScheme(NumberingScheme scheme, ColorItem color, int startNumber)
        {
            return new BaseBulletInfo<NumberingScheme>(
                scheme,
                ImageFromBulletScheme(scheme, color, NumberingCache, (s, clr, size) => ShapesSheetEditor?.previewNumbering(scheme, startNumber, clr, size, size)),
                TT(scheme),
                TD(scheme));
        }

        /// <summary>
        /// Builds new menu items on every read, one per listed multiplier.
        /// </summary>
        public static IEnumerable LineSpacingItems => new[] { 1f, 1.15f, 1.5f, 2f, 2.5f, 3f }.Select(LineSpacingFromFloat);

        private static MenuItem LineSpacingFromFloat(float f)
        {
            var item = new MenuItem
            {
                Header = f,
                IsCheckable = true
            };
            // The binding has no source, so it resolves LineSpacingPercent against the menu item's
            // DataContext and checks the item when the converter matches f.
            item.SetBinding(MenuItem.IsCheckedProperty,
                new Binding(nameof(LineSpacingPercent))
                {
                    Converter = FloatToBoolConverter,
                    ConverterParameter = f,
                    Mode = BindingMode.OneWay
                });
            item.SetValue(MenuItemBehavior.IconColumnWidthProperty, 24d);
            var stringForSpacing = string.Empty;
            switch (f)
            {
                case 1: stringForSpacing = "Spacing1"; break;
                case 1.15f: stringForSpacing = "Spacing1Point15"; break;
                case 1.5f: stringForSpacing = "Spacing1Point5"; break;
                case 2f: stringForSpacing = "Spacing2"; break;
                case 2.5f: stringForSpacing = "Spacing2Point5"; break;
                case 3f: stringForSpacing = "Spacing3"; break;
                // Reached only for values outside the six listed; 1.75 would give
                // "Spacing1Point75" using the invariant decimal separator.
                default: stringForSpacing = "Spacing" + f.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", "Point"); break;
            }
            var automationId = stringForSpacing;
            AutomationProperties.SetAutomationId(item, automationId);
            // The accessible name uses the current culture's number format, unlike the automation
            // id.
            AutomationProperties.SetName(item, f.ToString(System.Globalization.CultureInfo.CurrentCulture));
            return item;
        }

        #region Cursor Load
        /// <summary>
        /// Returns a window of text around the selection plus its bounds. A selection longer than
        /// MaxTextLoad is treated as a cursor at its start.
        /// </summary>
        public (int startCursorPos, int endCursorPos, string kind) GetCursorLoad(TextSelection selection)
        {
            var start = selection.Start;
            var end = selection.End;
            if (!selection.IsCursor() && MaxTextLoad < selection.End - selection.Start)
            {
                end = start;
            }

            // Both bounds are clamped: with selection 100..200 in a 1000-character text and
            // MaxTextLoad 7500, the window is 0..1000.
            var precedingStart = Math.Max(start - MaxTextLoad, 0);
            var followingEnd = Math.Min(end + MaxTextLoad, GetTextLength());
            var text = GetText(precedingStart, followingEnd);
            return (precedingStart, followingEnd, text);
        }
        #endregion

        /// <summary>
        /// Empty when tab stops differ across the selection.
        /// </summary>
        public IEnumerable<TabStop> TabStops => TextProps?.hasSameTabStops() == true ? TextProps?.getTabStops() : Enumerable.Empty<TabStop>();
        /// <summary>
        /// Falls back to 36 without a formatting snapshot.
        /// </summary>
        public double DefaultTabStops => TextProps?.getDefaultTabStops() ?? 36f;

        /// <summary>
        /// Command whose execution is routed through EditTextProps, so it passes the edit gate and
        /// raises the usual notifications.
        /// </summary>
        private class TextCommand : DelegateCommand
        {
            /// <summary>
            /// Defaults the can-execute check to HasTextProps.
            /// </summary>
            internal TextCommand(TextEditorViewModel vm, Action<object> action)
                : this(vm, arg => vm.EditTextProps(action, arg), arg => vm.HasTextProps)
            {
            }

            internal TextCommand(TextEditorViewModel vm, Action<object> action, Func<object, bool> predicate)
                : base(arg => vm.EditTextProps(action, arg), predicate)
            {
            }
        }
    }
}
