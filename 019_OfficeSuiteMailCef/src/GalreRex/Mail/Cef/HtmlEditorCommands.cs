/*
 * Groups the editor's commands in one object. Static WPF RoutedCommands cover clipboard, undo and
 * redo, printing, spelling and flow direction, and every HtmlEditorCommands shares them. Alongside
 * them, the instance holds one command object per formatting or editing action, each built around
 * the same HtmlEditor. The constructor creates all these objects at once, and read-only properties
 * expose them so a view can bind to them once this object exists.
 */
using CefSharp;
using GalreRex.Cef;
using GalreRex.Mail.Cef.Commands;
using GalreRex.Mail.Cef.Constants;
using GalreRex.Mail.Cef.Utils;
using GalreRex.Mail.Core.Enums;
using GalreRex.Organizer.Configuration;
using GalreRex.Organizer.Storage.Entities;
using System.Windows.Input;
using GalreRex.Framework;
using GalreRex.Mail.Common.Engines.MailEngineVersion_20;

namespace GalreRex.Mail.Cef
{
    public class HtmlEditorCommands
    {
        /// <summary>
        /// WPF matches RoutedCommands in command bindings by object reference, so the name string
        /// passed here is only an identifier and need not equal the field name, as with Undo and
        /// its name string.
        /// </summary>
        public static readonly RoutedCommand Cut = new RoutedCommand("CutCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand Copy = new RoutedCommand("CopyCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand Paste = new RoutedCommand("PasteCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand SelectAll = new RoutedCommand("SelectAllCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand Undo = new RoutedCommand("UndoRoutedCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand Redo = new RoutedCommand("RedoRoutedCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand Print = new RoutedCommand("PrintCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand ReplaceMisspelling = new RoutedCommand("ReplaceMisspelledWordCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand AddWordToDictionary = new RoutedCommand("AddToDictionaryCommand", typeof(HtmlEditorCommands));
        public static readonly RoutedCommand ToggleFlowDirection = new RoutedCommand("ToggleFlowDirectionCommand", typeof(ToggleFlowDirectionCommand));

        /// <summary>
        /// Every command receives the same editor reference, so all of them act on one editor; a
        /// second HtmlEditorCommands built for that editor yields a separate set of command objects
        /// rather than sharing these.
        /// </summary>
        public HtmlEditorCommands(HtmlEditor htmlEditor)
        {
            ToggleBoldCommand = new ToggleBoldCommand(htmlEditor);
            ToggleItalicCommand = new ToggleItalicCommand(htmlEditor);
            ToggleUnderlineCommand = new ToggleUnderlineCommand(htmlEditor);
            ToggleUnorderedListCommand = new ToggleUnorderedListCommand(htmlEditor);
            ToggleOrderedListCommand = new ToggleOrderedListCommand(htmlEditor);
            ToggleAlignCenterCommand = new ToggleAlignCenterCommand(htmlEditor);
            ToggleAlignLeftCommand = new ToggleAlignLeftCommand(htmlEditor);
            ToggleAlignRightCommand = new ToggleAlignRightCommand(htmlEditor);
            ToggleJustifyCommand = new ToggleJustifyCommand(htmlEditor);
            // The property is named SetFontSizeCommand although it holds a ChangeFontSizeCommand,
            // so bindings must use the property name.
            SetFontSizeCommand = new ChangeFontSizeCommand(htmlEditor);
            ChangeFontFamilyCommand = new ChangeFontFamilyCommand(htmlEditor);
            ChangeForeColorCommand = new ChangeForeColorCommand(htmlEditor);
            ChangeHighlightColorCommand = new ChangeHighlightColorCommand(htmlEditor);
            UndoCommand = new UndoCommand(htmlEditor);
            RedoCommand = new RedoCommand(htmlEditor);
            ReplaceMisspellingCommand = new ReplaceMisspellingCommand(htmlEditor);
            PrintCommand = new PrintCommand(htmlEditor);
            SelectAllCommand = new SelectAllCommand(htmlEditor);
            CopyCommand = new CopyCommand(htmlEditor);
            CutCommand = new CutCommand(htmlEditor);
            PasteCommand = new PasteCommand(htmlEditor);
            // This instance property is distinct from the static routed ToggleFlowDirection field
            // above; the two share only a similar name.
            ToggleFlowDirectionCommand = new ToggleFlowDirectionCommand(htmlEditor);
            AddWordToDictionaryCommand = new AddWordToDictionaryCommand(htmlEditor);
        }

        /// <summary>
        /// The setters are private and only the constructor assigns them, so each property keeps
        /// the object created there for the life of this instance and never signals a change.
        /// </summary>
        public UndoCommand UndoCommand { get; private set; }
        public RedoCommand RedoCommand { get; private set; }
        public ToggleBoldCommand ToggleBoldCommand { get; private set; }
        public ToggleItalicCommand ToggleItalicCommand { get; private set; }
        public ToggleUnderlineCommand ToggleUnderlineCommand { get; private set; }
        public ToggleUnorderedListCommand ToggleUnorderedListCommand { get; private set; }
        public ToggleOrderedListCommand ToggleOrderedListCommand { get; private set; }
        public ToggleAlignCenterCommand ToggleAlignCenterCommand { get; private set; }
        public ToggleAlignLeftCommand ToggleAlignLeftCommand { get; private set; }
        public ToggleAlignRightCommand ToggleAlignRightCommand { get; private set; }
        public ToggleJustifyCommand ToggleJustifyCommand { get; private set; }
        public ChangeFontSizeCommand SetFontSizeCommand { get; private set; }
        public ChangeFontFamilyCommand ChangeFontFamilyCommand { get; private set; }
        public ChangeForeColorCommand ChangeForeColorCommand { get; private set; }
        public ChangeHighlightColorCommand ChangeHighlightColorCommand { get; private set; }
        public ReplaceMisspellingCommand ReplaceMisspellingCommand { get; private set; }
        public PrintCommand PrintCommand { get; private set; }
        public SelectAllCommand SelectAllCommand { get; private set; }
        public CopyCommand CopyCommand { get; private set; }
        public CutCommand CutCommand { get; private set; }
        public PasteCommand PasteCommand { get; private set; }
        public AddWordToDictionaryCommand AddWordToDictionaryCommand { get; private set; }
        public ToggleFlowDirectionCommand ToggleFlowDirectionCommand { get; private set; }
    }
}
