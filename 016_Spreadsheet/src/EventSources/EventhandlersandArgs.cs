/*
 * Event argument types for the static events in GlobalControlEvents. They cover progress steps,
 * formula reference picking and replacement, main-view geometry, sheet drag and drop, cell-edit
 * requests, outline selection and mode changes. Each is a plain data holder that the raiser fills
 * and handlers read, and the two reference types can also format themselves for debug output.
 */
using System;
using System.Windows;

namespace Spreadsheet.EventSources
{
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Public mutable field that raisers set for each notification; the same instance is handed
        /// to every subscriber of the progress event it is raised with.
        /// </summary>
        public int progressIncrement;
    }

    #region Reference Selection Event Args
    internal class ReferencePickedArgs : EventArgs
    {
        internal ExcelLibInterop.TableSelection sel;
        internal int Pos;
        internal int Length;
        internal string SheetName;
        /// <summary>
        /// The false initializer is always overwritten, because the only constructor assigns Add.
        /// </summary>
        internal bool Add = false;

        internal ReferencePickedArgs(ExcelLibInterop.TableSelection selection, int position, int length, string sheetName, bool add)
        {
            sel = selection;
            Pos = position;
            Length = length;
            SheetName = sheetName;
            Add = add;
        }
        /// <summary>
        /// Builds a one-line summary of the scalar fields, each prefixed by a space, and leaves sel
        /// out. For pos 3, length 2, SheetName Sheet1 and add true the result is " pos=3 length=2
        /// SheetName=Sheet1 add=True", with the bool text coming from its ToString.
        /// </summary>
        internal string ToDebugString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(" pos=").Append(Pos);
            sb.Append(" length=").Append(Length);
            sb.Append(" SheetName=").Append(SheetName);
            sb.Append(" add=").Append(Add);
            return (sb.ToString());
        }
    }

    internal class ReferencesStateChangedArgs : EventArgs
    {
        internal ReferenceNotificationType event_type { get; set; }
    }

    internal class ReferenceReplacedArgs : EventArgs
    {
        internal ExcelLibInterop.TableSelection sel;
        internal int pos;
        internal int length;
        internal string SheetName;
        internal string newRefRange;
        /// <summary>
        /// Sets newRefRange to string.Empty rather than null, so ToDebugString and readers of the
        /// field never get a null from this constructor.
        /// </summary>
        internal ReferenceReplacedArgs(int position, int len, ExcelLibInterop.TableSelection selection, string sheetName)
        {
            sel = selection;
            pos = position;
            length = len;
            SheetName = sheetName;
            newRefRange = string.Empty;
        }

        internal ReferenceReplacedArgs(int position, int len, ExcelLibInterop.TableSelection selection, string sheetName, string refRange)
        {
            sel = selection;
            pos = position;
            length = len;
            SheetName = sheetName;
            newRefRange = refRange;
        }

        /// <summary>
        /// Same layout as ReferencePickedArgs.ToDebugString, but ending with newRefRange instead of
        /// add; after the four-argument constructor the output ends in " newRefRange=".
        /// </summary>
        internal string ToDebugString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(" pos=").Append(pos);
            sb.Append(" length=").Append(length);
            sb.Append(" SheetName=").Append(SheetName);
            sb.Append(" newRefRange=").Append(newRefRange);
            return (sb.ToString());
        }
    }
    #endregion

    #region WorkingWithMainView Event Args

    internal class ReferernceBorderClickedEventArgs : EventArgs
    {
        public int Side;
        public Rect BoundingBox;

        public ReferernceBorderClickedEventArgs(int side, Rect bb)
        {
            Side = side;
            BoundingBox = bb;
        }
    }

    internal class RectEventArgs : EventArgs
    {
        internal Rect Rect { get; set; }
    }

    /// <summary>
    /// Does not derive from EventArgs. sheets starts null and must be assigned by the raiser, while
    /// position starts at -1 and dragDropEffects at Move unless overwritten.
    /// </summary>
    internal class RequestDragAndDropSheetsArgs
    {
        internal System.Collections.Generic.List<string> sheets;
        internal int position = -1;
        internal System.Windows.DragDropEffects dragDropEffects = DragDropEffects.Move;
    }
    #endregion

    #region Cell editing event args

    public class RequestCellEditingEventArgs : EventArgs
    {
        public bool? EditMode { get; set; }
        public string InitialText { get; set; }
        public ExcelLibInterop.CellAddress Cell { get; set; }
        public bool IsOnFormulaError { get; set; }

        /// Forces IsModified so the subsequent edit-commit flips DocumentChanged,
        /// enabling the Save button. Set before BeginEdit().
        public bool MarkAsModified { get; set; }

        /// <summary>
        /// Only cell and editMode are required; the optional parameters default to no initial text
        /// and both flags false.
        /// </summary>
        public RequestCellEditingEventArgs(ExcelLibInterop.CellAddress cell, bool? editMode, string initialText = null, bool isOnFormulaError = false, bool markAsModified = false)
        {
            Cell = cell;
            EditMode = editMode;
            InitialText = initialText;
            IsOnFormulaError = isOnFormulaError;
            MarkAsModified = markAsModified;
        }
    }

    #endregion

    #region Outline Selection Event Args

    class OutlineSelectionEventArgs
    {
        public bool IsForRows { get; set; }
        public int Index { get; set; }
    }

    #endregion
    internal class ModeEventArgs
    {
      public CurrentMode mode;
    }
    
}
