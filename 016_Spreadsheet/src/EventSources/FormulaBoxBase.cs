/*
 * Event-argument types through which the formula box reports editor updates, selection changes,
 * font-format operations, the selected font, and requests for the font dialog or for pasting. Text
 * ranges are carried as a start position and a length. Font operations take one value field,
 * chosen by the constructor used to build them.
 */
using System;
using Microsoft.Win32;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using System.Windows.Controls;
using Spreadsheet.Controls;
using System.Windows;
using Spreadsheet.Utils;
using System.Windows.Threading;
using MiraLor.ViewModels;
using Spreadsheet.Views;
using MiraLor;

namespace Spreadsheet.EventSources
{
    public class FormulaBoxEditorUpdateEventArgs : EventArgs
    {

        /// <summary>
        /// Selection state before and after the editor update, so handlers can compare the two.
        /// </summary>
        public FormulaBoxBase.SelectionTracker oldState;
        public FormulaBoxBase.SelectionTracker newState;

        /// <summary>
        /// False unless the sender sets it.
        /// </summary>
        public bool Immediate = false;
    }

    class FormulaBoxSelectionChangedEventArgs : EventArgs
    {
        public int SelectionStart;
        public int SelectionLength;

        public FormulaBoxSelectionChangedEventArgs(int selectionStart, int selectionLength)
        {
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }
    }

    class FormulaBoxFontUpdateEventArgs : EventArgs
    {
        public enum FontUpdateOperation
        {
            ToggleBold,
            ToggleItalic,
            ToggleUnderline,
            ToggleStrikethrough,
            ToggleSuperscript,
            ToggleSubscript,
            ToggleDoubleUnderline,
            IncreaseFontSize,
            DecreaseFontSize,
            ChangeFontSize,
            ChangeFontFamily,
            ChangeFontColor,
            ChangeFont,
        }

        /// <summary>
        /// Which value field is filled depends on the operation's constructor. DoubleValue stays
        /// NaN and StringValue stays null when they are not supplied. ColorValue and FontValue are
        /// not set by any constructor, so senders assign them after construction.
        /// </summary>
        public FontUpdateOperation Operation;
        public System.Windows.Media.Color ColorValue;
        public double DoubleValue;
        public string StringValue;
        public Font FontValue;
        public int SelectionStart;
        public int SelectionLength;

        /// <summary>
        /// Used for operations that carry text, such as a font family name; DoubleValue is set to
        /// NaN.
        /// </summary>
        public FormulaBoxFontUpdateEventArgs(FontUpdateOperation oper, string stringVal, int selectionStart, int selectionLength)
        {
            Operation = oper;
            StringValue = stringVal;
            DoubleValue = double.NaN;
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }
        /// <summary>
        /// Used for numeric operations such as a font size; StringValue is set to null.
        /// </summary>
        public FormulaBoxFontUpdateEventArgs(FontUpdateOperation oper, double doubleVal, int selectionStart, int selectionLength)
        {
            Operation = oper;
            StringValue = null;
            DoubleValue = doubleVal;
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }

        /// <summary>
        /// For operations that take no value, such as the toggles, both value fields are left
        /// empty: StringValue null and DoubleValue NaN.
        /// </summary>
        public FormulaBoxFontUpdateEventArgs(FontUpdateOperation oper, int selectionStart, int selectionLength)
        {
            Operation = oper;
            StringValue = null;
            DoubleValue = double.NaN;
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }
    }
    class FormulaBoxSelectedFontChangedEventArgs: EventArgs
    {
        public Font Font;
    }

    public class FormulaBoxRequestFontFormatDialogEventArgs : EventArgs
    {
        public int SelectionStart
        {
            get;
            set;
        }

        public int SelectionLength
        {
            get;
            set;
        }

        public Font Font
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Text range in the formula box that the paste applies to.
    /// </summary>
    public class FormulaBoxRequestPasteEventArgs : EventArgs
    {
        public int SelectionStart;
        public int SelectionLength;
    }
}
