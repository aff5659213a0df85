/*
 * Exposes a native text editor to managed code through a thin wrapper. Each instance method passes
 * the native pointer in swigCPtr to a CommonDotNetBEPINVOKE entry point, and returned native
 * pointers come back inside new managed wrappers. The ownership flag given to the constructor
 * decides whether Dispose or the finalizer deletes the native editor. After the native call, a
 * SWIGPendingException raised on the native side is rethrown; this check follows only calls that
 * pass object, string or array arguments. Queries produce TextCursorPosition and
 * TextSelectionRange values that can be handed back to setCursor, setTextSelection and the range
 * and geometry methods.
 */
namespace DocumentLibrary {
using System;
using System.Runtime.InteropServices;
using String = quarefen.wordbe.String;

/// <summary>
/// The only managed state is the native handle and the ownership flag. Apart from the static
/// members, every member reads or changes the native editor, so two wrappers built on the same
/// pointer see the same editing state.
/// </summary>
public class TextSheetEditor : IDisposable {
  /// <summary>
  /// HandleRef pairs the pointer with this wrapper, so the wrapper stays reachable for the length
  /// of each P/Invoke call and the finalizer can't delete the native editor mid-call. It holds a
  /// zero pointer once Dispose has run.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True while this wrapper must delete the native editor. It is protected so a subclass can read
  /// or change it, and Dispose clears it before deleting.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// Wraps an existing native pointer and allocates nothing. Give only one wrapper per pointer
  /// cMemoryOwn true, because each owning wrapper calls delete_TextSheetEditor on its own Dispose.
  /// </summary>
  public TextSheetEditor(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Used when an editor must be passed to native code. A null wrapper yields a zero handle, so the
  /// native side receives a null pointer instead of this method throwing NullReferenceException.
  /// </summary>
  public static HandleRef getCPtr(TextSheetEditor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only when Dispose was never called, because Dispose suppresses finalization of this
  /// object.
  /// </summary>
  ~TextSheetEditor() {
    Dispose();
  }

  /// <summary>
  /// Calling Dispose again is harmless: the second call finds a zero handle and only repeats
  /// SuppressFinalize. It is virtual, so a subclass that overrides it still needs the base call to
  /// release the native editor.
  /// </summary>
  public virtual void Dispose() {
    // The lock makes a Dispose racing on another thread wait, so the delete path runs at most once
    // per owned pointer.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        // A non-owning wrapper drops its pointer and leaves the native editor alive for whoever
        // owns it.
        if (swigCMemOwn) {
          // The flag is cleared before the delete, so any later pass through this block skips the
          // delete even if the handle were still set.
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_TextSheetEditor(swigCPtr);
        }
        // Zeroing the handle makes getCPtr and every later instance call pass a null pointer
        // instead of a pointer to freed memory.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Runs even when the handle was already zero, so no finalizer call stays queued after any
      // Dispose.
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The answer comes entirely from the native editor. Being virtual, a subclass can change it
  /// without touching native code.
  /// </summary>
  public virtual bool canStartTextEditing() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_canStartTextEditing(swigCPtr);
  }

  /// <summary>
  /// Returns nothing and does no pending-exception check, so any outcome is visible only through
  /// later queries such as isEditingText.
  /// </summary>
  public virtual void startTextEditing() {
    CommonDotNetBEPINVOKE.TextSheetEditor_startTextEditing(swigCPtr);
  }

  /// <summary>
  /// Paired with startTextEditing. Like it, it returns no status and does no pending-exception
  /// check.
  /// </summary>
  public virtual void endTextEditing() {
    CommonDotNetBEPINVOKE.TextSheetEditor_endTextEditing(swigCPtr);
  }

  /// <summary>
  /// Unlike most queries here, this one is not virtual, so a subclass cannot override it.
  /// </summary>
  public bool isEditingText() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_isEditingText(swigCPtr);
  }

  /// <summary>
  /// A zero native pointer maps to null, so callers must handle null. A non-null result is built
  /// with ownership false, so disposing it does not delete the shape.
  /// </summary>
  public SWIGTYPE_p_quarefen__shapes__TextShape getEditedTextShape() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.TextSheetEditor_getEditedTextShape(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_quarefen__shapes__TextShape(cPtr, false);
  }

  /// <summary>
  /// The result is wrapped with ownership true, the same flag convention as this class's
  /// constructor, so the caller's wrapper is responsible for the returned native id.
  /// </summary>
  public ShapeIdType getEditedTextShapeId() {
    return new ShapeIdType(CommonDotNetBEPINVOKE.TextSheetEditor_getEditedTextShapeId(swigCPtr), true);
  }

  /// <summary>
  /// The native call runs first and its result is held in ret. If it recorded an exception,
  /// Retrieve produces it and it is thrown, discarding ret. The same three-step pattern appears
  /// throughout this class.
  /// </summary>
  public bool isEditingTextOfShape(Shape shape) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_isEditingTextOfShape(swigCPtr, Shape.getCPtr(shape));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Virtual and argument-free, so no pending-exception check follows.
  /// </summary>
  public virtual bool hasText() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_hasText(swigCPtr);
  }

  /// <summary>
  /// The edited shape's text as a .NET string, like getFontAtPosition.
  /// </summary>
  public string getEditedText() {
    // The native text is marshalled straight into a System.string; no owning wrapper is created.
    return CommonDotNetBEPINVOKE.TextSheetEditor_getEditedText(swigCPtr);
  }

  /// <summary>
  /// String here is the alias for quarefen.wordbe.String, not System.String. The returned wrapper
  /// is created with ownership true, unlike getEditedText's plain string.
  /// </summary>
  public String getSelectedText() {
    return new String(CommonDotNetBEPINVOKE.TextSheetEditor_getSelectedText(swigCPtr), true);
  }

  /// <summary>
  /// Each call returns a new owning wrapper, so two calls never give reference-equal results even
  /// when the cursor hasn't moved.
  /// </summary>
  public TextCursorPosition getCursorStart() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getCursorStart(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getCursorStart, through a separate native entry point.
  /// </summary>
  public TextCursorPosition getCursorEnd() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getCursorEnd(swigCPtr), true);
  }

  /// <summary>
  /// Each call yields a new owning range wrapper. To change the editor's selection, pass a range to
  /// setTextSelection.
  /// </summary>
  public TextSelectionRange getTextSelection() {
    return new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getTextSelection(swigCPtr), true);
  }

  /// <summary>
  /// The range goes to native code as a pointer. A pending native exception is thrown only after
  /// the native call has returned.
  /// </summary>
  public void setTextSelection(TextSelectionRange selection) {
    CommonDotNetBEPINVOKE.TextSheetEditor_setTextSelection(swigCPtr, TextSelectionRange.getCPtr(selection));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same shape as setTextSelection, taking a single position instead of a range.
  /// </summary>
  public void setCursor(TextCursorPosition cursor) {
    CommonDotNetBEPINVOKE.TextSheetEditor_setCursor(swigCPtr, TextCursorPosition.getCPtr(cursor));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Argument-free native call with no return value and no pending-exception check.
  /// </summary>
  public void selectAllTextInEditedShape() {
    CommonDotNetBEPINVOKE.TextSheetEditor_selectAllTextInEditedShape(swigCPtr);
  }

  /// <summary>
  /// As with getEditedTextShape, a zero pointer becomes null and a real pointer is wrapped without
  /// ownership.
  /// </summary>
  public TextSelectionProperties getTextSelectionProperties() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.TextSheetEditor_getTextSelectionProperties(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new TextSelectionProperties(cPtr, false);
  }

  /// <summary>
  /// Returns a new owning Matrix3. Being virtual, a subclass may supply its own transform.
  /// </summary>
  public virtual Matrix3 getTransformFromEditedShapeToParent() {
    return new Matrix3(CommonDotNetBEPINVOKE.TextSheetEditor_getTransformFromEditedShapeToParent(swigCPtr), true);
  }

  /// <summary>
  /// Same shape as getTransformFromEditedShapeToParent, through a separate native entry point.
  /// </summary>
  public virtual Matrix3 getTransformFromEditedShapeToOwner() {
    return new Matrix3(CommonDotNetBEPINVOKE.TextSheetEditor_getTransformFromEditedShapeToOwner(swigCPtr), true);
  }

  /// <summary>
  /// Not virtual, unlike the two transform getters above it.
  /// </summary>
  public Matrix3 getTextTransform() {
    return new Matrix3(CommonDotNetBEPINVOKE.TextSheetEditor_getTextTransform(swigCPtr), true);
  }

  /// <summary>
  /// The result wrapper is built before the exception check. If the check throws, that wrapper
  /// becomes unreachable without being disposed.
  /// </summary>
  public TextCursorPosition getTextPositionFromPoint(PointF point, bool approximate, bool useVisualEndOfLine) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getTextPositionFromPoint__SWIG_0(swigCPtr, PointF.getCPtr(point), approximate, useVisualEndOfLine), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Calls a separate native entry point, so the value used for the omitted useVisualEndOfLine is
  /// decided on the native side, not in C#.
  /// </summary>
  public TextCursorPosition getTextPositionFromPoint(PointF point, bool approximate) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getTextPositionFromPoint__SWIG_1(swigCPtr, PointF.getCPtr(point), approximate), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns a new owning RectF built from the native result, then applies the pending-exception
  /// check.
  /// </summary>
  public RectF getCursorRectForPosition(TextCursorPosition pos, bool useLineHeight) {
    RectF ret = new RectF(CommonDotNetBEPINVOKE.TextSheetEditor_getCursorRectForPosition(swigCPtr, TextCursorPosition.getCPtr(pos), useLineHeight), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns void. top and bottom reach native code as pointers to the caller's PointF objects, so
  /// any result can only come back through those objects.
  /// </summary>
  public void getCursorPointsForPosition(TextCursorPosition pos, bool useLineHeight, PointF top, PointF bottom) {
    CommonDotNetBEPINVOKE.TextSheetEditor_getCursorPointsForPosition(swigCPtr, TextCursorPosition.getCPtr(pos), useLineHeight, PointF.getCPtr(top), PointF.getCPtr(bottom));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Also void. Rectangles can come back only through the RectFVector passed as output.
  /// </summary>
  public void getRectsForTextRange(TextCursorPosition startPos, TextCursorPosition endPos, bool useLineHeight, RectFVector output) {
    CommonDotNetBEPINVOKE.TextSheetEditor_getRectsForTextRange(swigCPtr, TextCursorPosition.getCPtr(startPos), TextCursorPosition.getCPtr(endPos), useLineHeight, RectFVector.getCPtr(output));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Void. The path object is passed by pointer for native code to work on.
  /// </summary>
  public void getPathForTextRange(TextCursorPosition startPos, TextCursorPosition endPos, bool useLineHeight, DocumentLibraryPath path) {
    CommonDotNetBEPINVOKE.TextSheetEditor_getPathForTextRange(swigCPtr, TextCursorPosition.getCPtr(startPos), TextCursorPosition.getCPtr(endPos), useLineHeight, DocumentLibraryPath.getCPtr(path));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Like getPathForTextRange, but without a useLineHeight argument and through its own native
  /// entry point.
  /// </summary>
  public void getPathUnderTextRange(TextCursorPosition startPos, TextCursorPosition endPos, DocumentLibraryPath path) {
    CommonDotNetBEPINVOKE.TextSheetEditor_getPathUnderTextRange(swigCPtr, TextCursorPosition.getCPtr(startPos), TextCursorPosition.getCPtr(endPos), DocumentLibraryPath.getCPtr(path));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns a new owning RectF for the range. getLastRectForTextRange follows the same pattern.
  /// </summary>
  public RectF getFirstRectForTextRange(TextCursorPosition startPos, TextCursorPosition endPos, bool useLineHeight) {
    RectF ret = new RectF(CommonDotNetBEPINVOKE.TextSheetEditor_getFirstRectForTextRange(swigCPtr, TextCursorPosition.getCPtr(startPos), TextCursorPosition.getCPtr(endPos), useLineHeight), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same argument list as getFirstRectForTextRange, through a separate native entry point.
  /// </summary>
  public RectF getLastRectForTextRange(TextCursorPosition startPos, TextCursorPosition endPos, bool useLineHeight) {
    RectF ret = new RectF(CommonDotNetBEPINVOKE.TextSheetEditor_getLastRectForTextRange(swigCPtr, TextCursorPosition.getCPtr(startPos), TextCursorPosition.getCPtr(endPos), useLineHeight), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The count is a uint while line indexes elsewhere are int. A loop such as for (int i = 0; i
  /// &lt; (int)count; i++) needs the cast.
  /// </summary>
  public uint getTextLinesCount() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_getTextLinesCount(swigCPtr);
  }

  /// <summary>
  /// lineIndex goes to native code as given, with no range check and no pending-exception check in
  /// this wrapper.
  /// </summary>
  public TextSelectionRange getTextSelectionRangeForLine(int lineIndex, bool useVisualLineEnd) {
    return new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getTextSelectionRangeForLine__SWIG_0(swigCPtr, lineIndex, useVisualLineEnd), true);
  }

  /// <summary>
  /// The overload without useVisualLineEnd calls its own native entry point, so the default is
  /// chosen natively.
  /// </summary>
  public TextSelectionRange getTextSelectionRangeForLine(int lineIndex) {
    return new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getTextSelectionRangeForLine__SWIG_1(swigCPtr, lineIndex), true);
  }

  /// <summary>
  /// Returns a plain int line index, the same kind of index that getTextSelectionRangeForLine
  /// accepts.
  /// </summary>
  public int getLineIndexForCursorPosition(TextCursorPosition pos) {
    int ret = CommonDotNetBEPINVOKE.TextSheetEditor_getLineIndexForCursorPosition(swigCPtr, TextCursorPosition.getCPtr(pos));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes a position and returns a new owning range covering its line.
  /// </summary>
  public TextSelectionRange getLineSelectionRangeForPosition(TextCursorPosition pos) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getLineSelectionRangeForPosition(swigCPtr, TextCursorPosition.getCPtr(pos)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same shape as getLineSelectionRangeForPosition, through a separate native entry point.
  /// </summary>
  public TextSelectionRange getWordSelectionRangeForPosition(TextCursorPosition pos) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getWordSelectionRangeForPosition(swigCPtr, TextCursorPosition.getCPtr(pos)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// A separate native entry point from getWordSelectionRangeForPosition. What differs between the
  /// two is decided natively.
  /// </summary>
  public TextSelectionRange getWordSelectionRangeForPosition_android(TextCursorPosition pos) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getWordSelectionRangeForPosition_android(swigCPtr, TextCursorPosition.getCPtr(pos)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// includeLastParargaphEnd is spelled as it stands. It is forwarded unchanged as a bool.
  /// </summary>
  public TextSelectionRange getParagraphSelectionRangeForPosition(TextCursorPosition pos, bool includeLastParargaphEnd) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getParagraphSelectionRangeForPosition__SWIG_0(swigCPtr, TextCursorPosition.getCPtr(pos), includeLastParargaphEnd), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The shorter overload uses a distinct native entry point rather than forwarding a C# default.
  /// </summary>
  public TextSelectionRange getParagraphSelectionRangeForPosition(TextCursorPosition pos) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getParagraphSelectionRangeForPosition__SWIG_1(swigCPtr, TextCursorPosition.getCPtr(pos)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes a position and returns a new owning position. The result can be applied with setCursor.
  /// </summary>
  public TextCursorPosition movePositionBackwardsByParagraph(TextCursorPosition pos) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_movePositionBackwardsByParagraph(swigCPtr, TextCursorPosition.getCPtr(pos)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as movePositionBackwardsByParagraph, with the extra flag forwarded unchanged.
  /// </summary>
  public TextCursorPosition movePositionForwardByParagraph(TextCursorPosition pos, bool includeLastParargaphEnd) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_movePositionForwardByParagraph__SWIG_0(swigCPtr, TextCursorPosition.getCPtr(pos), includeLastParargaphEnd), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Uses its own native entry point, so the flag's default comes from native code.
  /// </summary>
  public TextCursorPosition movePositionForwardByParagraph(TextCursorPosition pos) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_movePositionForwardByParagraph__SWIG_1(swigCPtr, TextCursorPosition.getCPtr(pos)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// lineOffset is a signed int forwarded as given. includeParagraphEnd is passed unchanged.
  /// </summary>
  public TextCursorPosition mapPositionToAnotherLine(TextCursorPosition cursorPos, int lineOffset, bool includeParagraphEnd) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_mapPositionToAnotherLine__SWIG_0(swigCPtr, TextCursorPosition.getCPtr(cursorPos), lineOffset, includeParagraphEnd), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The two-argument form is a separate native entry point, not a C# default.
  /// </summary>
  public TextCursorPosition mapPositionToAnotherLine(TextCursorPosition cursorPos, int lineOffset) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_mapPositionToAnotherLine__SWIG_1(swigCPtr, TextCursorPosition.getCPtr(cursorPos), lineOffset), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes a position and returns a new owning position, followed by the pending-exception check.
  /// </summary>
  public TextCursorPosition movePositionBackwardsByCharacter(TextCursorPosition pos) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_movePositionBackwardsByCharacter(swigCPtr, TextCursorPosition.getCPtr(pos)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Mirror of movePositionBackwardsByCharacter through a separate native entry point.
  /// </summary>
  public TextCursorPosition movePositionForwardByCharacter(TextCursorPosition pos) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_movePositionForwardByCharacter(swigCPtr, TextCursorPosition.getCPtr(pos)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Direction is chosen by the forward flag instead of by method name, but it still calls its own
  /// native entry point.
  /// </summary>
  public TextCursorPosition movePosition(TextCursorPosition pos, bool forward) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_movePosition(swigCPtr, TextCursorPosition.getCPtr(pos), forward), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes no position and works from the editor's current state. It returns a new owning wrapper
  /// and does no exception check.
  /// </summary>
  public TextCursorPosition getLeftCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getLeftCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getLeftCursorPosition, through a separate native entry point.
  /// </summary>
  public TextCursorPosition getRightCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getRightCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Left/right and forward/backward getters call distinct native entry points, so they may return
  /// different positions.
  /// </summary>
  public TextCursorPosition getForwardCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getForwardCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getForwardCursorPosition.
  /// </summary>
  public TextCursorPosition getBackwardCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getBackwardCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Returns a range, not a position, built from the editor's current state.
  /// </summary>
  public TextSelectionRange getForwardWordSelectionRange() {
    return new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getForwardWordSelectionRange(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getForwardWordSelectionRange.
  /// </summary>
  public TextSelectionRange getBackwardWordSelectionRange() {
    return new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getBackwardWordSelectionRange(swigCPtr), true);
  }

  /// <summary>
  /// The word-level getters follow the same argument-free, owning-wrapper pattern as the
  /// character-level ones above.
  /// </summary>
  public TextCursorPosition getRightWordCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getRightWordCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getRightWordCursorPosition.
  /// </summary>
  public TextCursorPosition getLeftWordCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getLeftWordCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getRightWordCursorPosition.
  /// </summary>
  public TextCursorPosition getForwardWordCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getForwardWordCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getRightWordCursorPosition.
  /// </summary>
  public TextCursorPosition getBackwardWordCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getBackwardWordCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Line-level variant of the argument-free cursor getters.
  /// </summary>
  public TextCursorPosition getLeftLineCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getLeftLineCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getLeftLineCursorPosition.
  /// </summary>
  public TextCursorPosition getRightLineCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getRightLineCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Paragraph-level variant of the argument-free cursor getters.
  /// </summary>
  public TextCursorPosition getStartOfParagraphCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getStartOfParagraphCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// Same pattern as getStartOfParagraphCursorPosition.
  /// </summary>
  public TextCursorPosition getEndOfParagraphCursorPosition() {
    return new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_getEndOfParagraphCursorPosition(swigCPtr), true);
  }

  /// <summary>
  /// The extended-selection methods take a basePosition and return a new owning range. Unlike the
  /// argument-free getters, each is followed by the pending-exception check.
  /// </summary>
  public TextSelectionRange getBackwardExtendedSelectionByCharacter(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getBackwardExtendedSelectionByCharacter(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getBackwardExtendedSelectionByCharacter.
  /// </summary>
  public TextSelectionRange getForwardExtendedSelectionByCharacter(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getForwardExtendedSelectionByCharacter(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getBackwardExtendedSelectionByCharacter.
  /// </summary>
  public TextSelectionRange getLeftExtendedSelectionByCharacter(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getLeftExtendedSelectionByCharacter(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getBackwardExtendedSelectionByCharacter.
  /// </summary>
  public TextSelectionRange getRightExtendedSelectionByCharacter(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getRightExtendedSelectionByCharacter(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Word-granularity counterpart of the character-extended selections above.
  /// </summary>
  public TextSelectionRange getForwardExtendedSelectionByWord(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getForwardExtendedSelectionByWord(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getForwardExtendedSelectionByWord.
  /// </summary>
  public TextSelectionRange getBackwardExtendedSelectionByWord(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getBackwardExtendedSelectionByWord(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getForwardExtendedSelectionByWord.
  /// </summary>
  public TextSelectionRange getLeftExtendedSelectionByWord(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getLeftExtendedSelectionByWord(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getForwardExtendedSelectionByWord.
  /// </summary>
  public TextSelectionRange getRightExtendedSelectionByWord(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getRightExtendedSelectionByWord(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Line-granularity counterpart of the extended selections above.
  /// </summary>
  public TextSelectionRange getLeftExtendedSelectionByLine(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getLeftExtendedSelectionByLine(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getLeftExtendedSelectionByLine.
  /// </summary>
  public TextSelectionRange getRightExtendedSelectionByLine(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getRightExtendedSelectionByLine(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Vertical counterpart to the left/right line selections.
  /// </summary>
  public TextSelectionRange getUpperLineExtendedSelection(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getUpperLineExtendedSelection(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getUpperLineExtendedSelection.
  /// </summary>
  public TextSelectionRange getLowerLineExtendedSelection(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getLowerLineExtendedSelection(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Extends from basePosition to the paragraph boundary, through its own native entry point.
  /// </summary>
  public TextSelectionRange getBackwardExtendedSelectionToParagraphStart(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getBackwardExtendedSelectionToParagraphStart(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getBackwardExtendedSelectionToParagraphStart.
  /// </summary>
  public TextSelectionRange getForwardExtendedSelectionToParagraphEnd(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getForwardExtendedSelectionToParagraphEnd(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Paragraph-step counterpart to the ToParagraphStart/End methods, through a separate native
  /// entry point.
  /// </summary>
  public TextSelectionRange getBackwardExtendedSelectionByParagraph(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getBackwardExtendedSelectionByParagraph(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getBackwardExtendedSelectionByParagraph.
  /// </summary>
  public TextSelectionRange getForwardExtendedSelectionByParagraph(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getForwardExtendedSelectionByParagraph(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Whole-text extension from basePosition.
  /// </summary>
  public TextSelectionRange getForwardExtendedSelectionToEnd(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getForwardExtendedSelectionToEnd(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as getForwardExtendedSelectionToEnd.
  /// </summary>
  public TextSelectionRange getBackwardExtendedSelectionToStart(TextCursorPosition basePosition) {
    TextSelectionRange ret = new TextSelectionRange(CommonDotNetBEPINVOKE.TextSheetEditor_getBackwardExtendedSelectionToStart(swigCPtr, TextCursorPosition.getCPtr(basePosition)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns a new owning position built from pos and the forward flag.
  /// </summary>
  public TextCursorPosition roundPosition(TextCursorPosition pos, bool forward) {
    TextCursorPosition ret = new TextCursorPosition(CommonDotNetBEPINVOKE.TextSheetEditor_roundPosition(swigCPtr, TextCursorPosition.getCPtr(pos), forward), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The int is cast to the enum after the exception check. A C# enum cast does not validate, so a
  /// number with no named member still becomes a ParagraphDirection value.
  /// </summary>
  public ParagraphDirection getParagraphDirectionAtPosition(TextCursorPosition pos) {
    int ret = CommonDotNetBEPINVOKE.TextSheetEditor_getParagraphDirectionAtPosition(swigCPtr, TextCursorPosition.getCPtr(pos));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return (ParagraphDirection)ret;
  }

  /// <summary>
  /// Per-position check, unlike the argument-free isRTL.
  /// </summary>
  public bool isRTLParagraphAtPosition(TextCursorPosition pos) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_isRTLParagraphAtPosition(swigCPtr, TextCursorPosition.getCPtr(pos));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The font name is marshalled as a System.string before the exception check runs.
  /// </summary>
  public string getFontAtPosition(TextCursorPosition pos) {
    string ret = CommonDotNetBEPINVOKE.TextSheetEditor_getFontAtPosition(swigCPtr, TextCursorPosition.getCPtr(pos));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes a raw int text position instead of a TextCursorPosition and does no exception check. The
  /// cast to the nested TextCursorPosition.TextDirection does not validate the value.
  /// </summary>
  public TextCursorPosition.TextDirection getTextDirectionAtPosition(int textPos) {
    return (TextCursorPosition.TextDirection)CommonDotNetBEPINVOKE.TextSheetEditor_getTextDirectionAtPosition(swigCPtr, textPos);
  }

  /// <summary>
  /// fontSize is passed by ref, so the caller's variable must be assigned beforehand and may be
  /// overwritten. bold and italic are pointer wrappers, so any results land in native bool storage,
  /// not in C# bools.
  /// </summary>
  public void getFontPropertiesAtPosition(TextCursorPosition pos, ref float fontSize, SWIGTYPE_p_bool bold, SWIGTYPE_p_bool italic) {
    CommonDotNetBEPINVOKE.TextSheetEditor_getFontPropertiesAtPosition(swigCPtr, TextCursorPosition.getCPtr(pos), ref fontSize, SWIGTYPE_p_bool.getCPtr(bold), SWIGTYPE_p_bool.getCPtr(italic));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Position-based query followed by the pending-exception check.
  /// </summary>
  public bool isUnderlinedAtPosition(TextCursorPosition pos) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_isUnderlinedAtPosition(swigCPtr, TextCursorPosition.getCPtr(pos));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Like the setters below, it returns the native bool directly. What false means is decided
  /// natively.
  /// </summary>
  public virtual bool clearCharacterFormatting() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_clearCharacterFormatting(swigCPtr);
  }

  /// <summary>
  /// Each toggle takes no argument. Its set counterpart passes an explicit bool instead.
  /// </summary>
  public virtual bool toggleBold() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_toggleBold(swigCPtr);
  }

  /// <summary>
  /// Explicit form of toggleBold.
  /// </summary>
  public virtual bool setBold(bool bold) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setBold(swigCPtr, bold);
  }

  /// <summary>
  /// Same toggle pattern as toggleBold.
  /// </summary>
  public virtual bool toggleItalic() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_toggleItalic(swigCPtr);
  }

  /// <summary>
  /// Explicit form of toggleItalic.
  /// </summary>
  public virtual bool setItalic(bool italic) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setItalic(swigCPtr, italic);
  }

  /// <summary>
  /// Same toggle pattern as toggleBold.
  /// </summary>
  public virtual bool toggleUnderline() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_toggleUnderline(swigCPtr);
  }

  /// <summary>
  /// Explicit form of toggleUnderline.
  /// </summary>
  public virtual bool setUnderline(bool underline) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setUnderline(swigCPtr, underline);
  }

  /// <summary>
  /// Same toggle pattern as toggleBold.
  /// </summary>
  public virtual bool toggleStrikethrough() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_toggleStrikethrough(swigCPtr);
  }

  /// <summary>
  /// Explicit form of toggleStrikethrough.
  /// </summary>
  public virtual bool setStrikethrough(bool strikethrough) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setStrikethrough(swigCPtr, strikethrough);
  }

  /// <summary>
  /// Same toggle pattern as toggleBold.
  /// </summary>
  public virtual bool toggleSubscript() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_toggleSubscript(swigCPtr);
  }

  /// <summary>
  /// Explicit form of toggleSubscript.
  /// </summary>
  public virtual bool setSubscript(bool subscript) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setSubscript(swigCPtr, subscript);
  }

  /// <summary>
  /// Same toggle pattern as toggleBold.
  /// </summary>
  public virtual bool toggleSuperscript() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_toggleSuperscript(swigCPtr);
  }

  /// <summary>
  /// Explicit form of toggleSuperscript.
  /// </summary>
  public virtual bool setSuperscript(bool superscript) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setSuperscript(swigCPtr, superscript);
  }

  /// <summary>
  /// The float goes to native code unchanged. The wrapper does not check its range.
  /// </summary>
  public virtual bool setFontSize(float fontSize) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setFontSize(swigCPtr, fontSize);
  }

  /// <summary>
  /// The step size is decided natively.
  /// </summary>
  public virtual bool increaseFontSize() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_increaseFontSize(swigCPtr);
  }

  /// <summary>
  /// Counterpart of increaseFontSize.
  /// </summary>
  public virtual bool decreaseFontSize() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_decreaseFontSize(swigCPtr);
  }

  /// <summary>
  /// The color object is passed by pointer, and the pending-exception check follows.
  /// </summary>
  public virtual bool setFontColor(DrawMLColor color) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setFontColor(swigCPtr, DrawMLColor.getCPtr(color));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The string argument makes this call subject to the pending-exception check.
  /// </summary>
  public virtual bool setFont(string fontFamilyName) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setFont(swigCPtr, fontFamilyName);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The int code is forwarded as given, with no exception check.
  /// </summary>
  public virtual bool setLanguage(int languageCode) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setLanguage(swigCPtr, languageCode);
  }

  /// <summary>
  /// The longest overload. The shorter ones call their own native entry points, so defaults for
  /// createUndoBlock and specialEndSelection come from native code.
  /// </summary>
  public virtual bool setCharacterFormatting(CharacterProperties formatting, bool createUndoBlock, TextSelectionRange specialEndSelection) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setCharacterFormatting__SWIG_0(swigCPtr, CharacterProperties.getCPtr(formatting), createUndoBlock, TextSelectionRange.getCPtr(specialEndSelection));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Two-argument form through a separate native entry point.
  /// </summary>
  public virtual bool setCharacterFormatting(CharacterProperties formatting, bool createUndoBlock) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setCharacterFormatting__SWIG_1(swigCPtr, CharacterProperties.getCPtr(formatting), createUndoBlock);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// One-argument form through a separate native entry point.
  /// </summary>
  public virtual bool setCharacterFormatting(CharacterProperties formatting) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setCharacterFormatting__SWIG_2(swigCPtr, CharacterProperties.getCPtr(formatting));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Two overloads with distinct native entry points. The single-argument form leaves
  /// specialEndSelection to native code.
  /// </summary>
  public virtual bool setHighlight(DrawMLColor color, TextSelectionRange specialEndSelection) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setHighlight__SWIG_0(swigCPtr, DrawMLColor.getCPtr(color), TextSelectionRange.getCPtr(specialEndSelection));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// One-argument form through a separate native entry point.
  /// </summary>
  public virtual bool setHighlight(DrawMLColor color) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setHighlight__SWIG_1(swigCPtr, DrawMLColor.getCPtr(color));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns the native bool directly after passing the range pointer.
  /// </summary>
  public virtual bool removeHighlight(TextSelectionRange specialEndSelection) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_removeHighlight__SWIG_0(swigCPtr, TextSelectionRange.getCPtr(specialEndSelection));
  }

  /// <summary>
  /// Argument-free form through a separate native entry point.
  /// </summary>
  public virtual bool removeHighlight() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_removeHighlight__SWIG_1(swigCPtr);
  }

  /// <summary>
  /// Wrapped with ownership false, so disposing the result leaves the font manager alive.
  /// </summary>
  public virtual SWIGTYPE_p_quarefen__fonts__FontManager getFontManager() {
    return new SWIGTYPE_p_quarefen__fonts__FontManager(CommonDotNetBEPINVOKE.TextSheetEditor_getFontManager(swigCPtr), false);
  }

  /// <summary>
  /// The enum is cast to int for the native call.
  /// </summary>
  public virtual bool setTextAlignment(TextAlignment alignment) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setTextAlignment(swigCPtr, (int)alignment);
  }

  /// <summary>
  /// Both the value and the unit are forwarded. getSpacingRangeInPoints and getSpacingRangeInLines
  /// report ranges in the two kinds of unit.
  /// </summary>
  public virtual bool setLineSpacing(float lineSpacing, SpacingUnits spacingUnits) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setLineSpacing(swigCPtr, lineSpacing, (int)spacingUnits);
  }

  /// <summary>
  /// The properties object is passed by pointer, and the pending-exception check follows.
  /// </summary>
  public virtual bool setParagraphFormatting(ParagraphProperties paragraphProperties) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setParagraphFormatting(swigCPtr, ParagraphProperties.getCPtr(paragraphProperties));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Argument-free toggle.
  /// </summary>
  public virtual bool toggleBullets() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_toggleBullets(swigCPtr);
  }

  /// <summary>
  /// The enum is cast to int for native code.
  /// </summary>
  public virtual bool setPredefinedBulletScheme(PredefinedBulletScheme bulletScheme) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setPredefinedBulletScheme(swigCPtr, (int)bulletScheme);
  }

  /// <summary>
  /// The scheme and settings are passed as pointers, followed by the pending-exception check.
  /// </summary>
  public virtual bool setBulletScheme(BulletScheme scheme, BulletSettings settings) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setBulletScheme(swigCPtr, BulletScheme.getCPtr(scheme), BulletSettings.getCPtr(settings));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Argument-free removal that returns the native bool.
  /// </summary>
  public virtual bool removeBullets() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_removeBullets(swigCPtr);
  }

  /// <summary>
  /// Argument-free toggle.
  /// </summary>
  public virtual bool toggleNumbering() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_toggleNumbering(swigCPtr);
  }

  /// <summary>
  /// The start number is forwarded as given. The shorter overload lets native code pick it.
  /// </summary>
  public virtual bool setNumbering(NumberingScheme newNumberingScheme, int newStartNumber) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setNumbering__SWIG_0(swigCPtr, (int)newNumberingScheme, newStartNumber);
  }

  /// <summary>
  /// One-argument form through a separate native entry point.
  /// </summary>
  public virtual bool setNumbering(NumberingScheme newNumberingScheme) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setNumbering__SWIG_1(swigCPtr, (int)newNumberingScheme);
  }

  /// <summary>
  /// Same scheme and start number as setNumbering, plus a settings object, which brings in the
  /// pending-exception check.
  /// </summary>
  public virtual bool setAdvancedNumbering(NumberingScheme newNumberingScheme, int newStartNumber, BulletSettings settings) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setAdvancedNumbering(swigCPtr, (int)newNumberingScheme, newStartNumber, BulletSettings.getCPtr(settings));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// dataSize is forwarded unchanged alongside the array. It is not taken from imageData.Length
  /// here.
  /// </summary>
  public virtual bool setBulletPicture(byte[] imageData, uint dataSize, string mime, BulletSettings settings) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setBulletPicture(swigCPtr, imageData, dataSize, mime, BulletSettings.getCPtr(settings));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Settings-only update, followed by the pending-exception check.
  /// </summary>
  public virtual bool setBulletSettings(BulletSettings settings) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_setBulletSettings(swigCPtr, BulletSettings.getCPtr(settings));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// delta is a signed int forwarded as given. canIncreaseIndentLevel and canDecreaseIndentLevel
  /// are separate native queries.
  /// </summary>
  public virtual bool changeIndentLevel(int delta) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_changeIndentLevel(swigCPtr, delta);
  }

  /// <summary>
  /// Non-virtual query.
  /// </summary>
  public bool canIncreaseIndentLevel() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_canIncreaseIndentLevel(swigCPtr);
  }

  /// <summary>
  /// Non-virtual query.
  /// </summary>
  public bool canDecreaseIndentLevel() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_canDecreaseIndentLevel(swigCPtr);
  }

  /// <summary>
  /// The enum is cast to int, the reverse of the cast in getParagraphDirectionAtPosition.
  /// </summary>
  public virtual bool setParagraphDirection(ParagraphDirection direction) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setParagraphDirection(swigCPtr, (int)direction);
  }

  /// <summary>
  /// The format is passed as a native pointer wrapper, followed by the pending-exception check.
  /// </summary>
  public virtual bool applyTextFormatToSelectedText(SWIGTYPE_p_quarefen__shapes__RichTextFormat richTextFormat) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_applyTextFormatToSelectedText(swigCPtr, SWIGTYPE_p_quarefen__shapes__RichTextFormat.getCPtr(richTextFormat));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Argument-free native query.
  /// </summary>
  public bool isSelectionInEmptyParagraphWithBullet() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_isSelectionInEmptyParagraphWithBullet(swigCPtr);
  }

  /// <summary>
  /// Position-based query followed by the pending-exception check.
  /// </summary>
  public int getParagraphIndexAtPosition(TextCursorPosition pos) {
    int ret = CommonDotNetBEPINVOKE.TextSheetEditor_getParagraphIndexAtPosition(swigCPtr, TextCursorPosition.getCPtr(pos));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Both values are passed by ref, so they must be assigned before the call. Native code can
  /// overwrite them.
  /// </summary>
  public void getIndentationRangeInPoints(ref float minIndent, ref float maxIndent) {
    CommonDotNetBEPINVOKE.TextSheetEditor_getIndentationRangeInPoints(swigCPtr, ref minIndent, ref maxIndent);
  }

  /// <summary>
  /// Same ref pattern as getIndentationRangeInPoints.
  /// </summary>
  public void getSpacingRangeInPoints(ref float minSpacing, ref float maxSpacing) {
    CommonDotNetBEPINVOKE.TextSheetEditor_getSpacingRangeInPoints(swigCPtr, ref minSpacing, ref maxSpacing);
  }

  /// <summary>
  /// Same ref pattern, in lines instead of points.
  /// </summary>
  public void getSpacingRangeInLines(ref float minLines, ref float maxLines) {
    CommonDotNetBEPINVOKE.TextSheetEditor_getSpacingRangeInLines(swigCPtr, ref minLines, ref maxLines);
  }

  /// <summary>
  /// Virtual native query.
  /// </summary>
  public virtual bool canReplaceTextPropertiesOnSelectedShapes() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_canReplaceTextPropertiesOnSelectedShapes(swigCPtr);
  }

  /// <summary>
  /// Query counterpart of specialDeleteBackwardAction, through a separate native entry point.
  /// </summary>
  public bool canPerformSpecialDeleteBackwardAction() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_canPerformSpecialDeleteBackwardAction(swigCPtr);
  }

  /// <summary>
  /// Performs the action and returns the native bool.
  /// </summary>
  public bool specialDeleteBackwardAction() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_specialDeleteBackwardAction(swigCPtr);
  }

  /// <summary>
  /// Acts on the editor's current state.
  /// </summary>
  public virtual bool deleteForward() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_deleteForward(swigCPtr);
  }

  /// <summary>
  /// Same pattern as deleteForward.
  /// </summary>
  public virtual bool deleteBackward() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_deleteBackward(swigCPtr);
  }

  /// <summary>
  /// start and end are plain ints forwarded as given. cutText takes the same pair.
  /// </summary>
  public virtual bool deleteText(int start, int end) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_deleteText(swigCPtr, start, end);
  }

  /// <summary>
  /// Same arguments as deleteText, through a separate native entry point.
  /// </summary>
  public virtual bool cutText(int start, int end) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_cutText(swigCPtr, start, end);
  }

  /// <summary>
  /// String here is quarefen.wordbe.String. The overload at 817 takes System.string, so a bare null
  /// literal for text there is ambiguous and needs a cast.
  /// </summary>
  public bool replaceText(String text) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_replaceText__SWIG_0(swigCPtr, String.getCPtr(text));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Range form with undo flags. A call passing null literals for text and language won't compile
  /// without casts, because of the System.string overload below.
  /// </summary>
  public bool replaceText(int start, int end, String text, String language, bool undoable, bool mergeable) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_replaceText__SWIG_1(swigCPtr, start, end, String.getCPtr(text), String.getCPtr(language), undoable, mergeable);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This overload is virtual, while the System.string insertText is not, so overriding one doesn't
  /// change the other.
  /// </summary>
  public virtual bool insertText(String text, String language) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_insertText(swigCPtr, String.getCPtr(text), String.getCPtr(language));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// language uses the aliased String type.
  /// </summary>
  public bool insertTab(String language) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_insertTab(swigCPtr, String.getCPtr(language));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// A C# char is one UTF-16 code unit, so this inserts a single unit.
  /// </summary>
  public bool insertSymbol(char symbol, String language) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_insertSymbol(swigCPtr, symbol, String.getCPtr(language));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// language uses the aliased String type.
  /// </summary>
  public bool insertLineBreak(String language) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_insertLineBreak(swigCPtr, String.getCPtr(language));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Static: it needs no editor instance, and the value comes from the native library.
  /// </summary>
  public static char lineBreakSymbol() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_lineBreakSymbol();
  }

  /// <summary>
  /// Same static pattern as lineBreakSymbol.
  /// </summary>
  public static char tabSymbol() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_tabSymbol();
  }

  /// <summary>
  /// Argument-free query against the current selection.
  /// </summary>
  public bool textSelectionContainsHyperlink() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_textSelectionContainsHyperlink(swigCPtr);
  }

  /// <summary>
  /// Acts on the current selection and returns the native bool.
  /// </summary>
  public bool removeTextHyperlink() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_removeTextHyperlink(swigCPtr);
  }

  /// <summary>
  /// There are three overloads: aliased String text, no text, and System.string text. Each calls
  /// its own native entry point.
  /// </summary>
  public bool addTextHyperlink(Hyperlink hyperlink, String text) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_addTextHyperlink__SWIG_0(swigCPtr, Hyperlink.getCPtr(hyperlink), String.getCPtr(text));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The text-less form lets native code decide the text.
  /// </summary>
  public bool addTextHyperlink(Hyperlink hyperlink) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_addTextHyperlink__SWIG_1(swigCPtr, Hyperlink.getCPtr(hyperlink));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns a new owning wrapper. followHyperlink accepts such a value.
  /// </summary>
  public virtual HyperlinkLocation getHyperlinkInSelection() {
    return new HyperlinkLocation(CommonDotNetBEPINVOKE.TextSheetEditor_getHyperlinkInSelection(swigCPtr), true);
  }

  /// <summary>
  /// Void. Only a pending exception signals failure here.
  /// </summary>
  public virtual void followHyperlink(HyperlinkLocation hyperlink) {
    CommonDotNetBEPINVOKE.TextSheetEditor_followHyperlink(swigCPtr, HyperlinkLocation.getCPtr(hyperlink));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Both bools are forwarded with no exception check.
  /// </summary>
  public bool setNoProof(bool noProof, bool createUndoBlock) {
    return CommonDotNetBEPINVOKE.TextSheetEditor_setNoProof(swigCPtr, noProof, createUndoBlock);
  }

  /// <summary>
  /// A zero pointer becomes null. A real pointer is wrapped with ownership true, unlike
  /// getEditedTextShape's non-owning result.
  /// </summary>
  public DrawMLColor getLastUsedFontColor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.TextSheetEditor_getLastUsedFontColor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new DrawMLColor(cPtr, true);
  }

  /// <summary>
  /// Editor-wide query, separate from the per-position isRTLParagraphAtPosition.
  /// </summary>
  public virtual bool isRTL() {
    return CommonDotNetBEPINVOKE.TextSheetEditor_isRTL(swigCPtr);
  }

  /// <summary>
  /// The System.string arguments are marshalled directly, with no wrapper objects. A call with null
  /// literals must cast them to (string) to pick this overload.
  /// </summary>
  public bool replaceText(int start, int end, string text, string language, bool undoable, bool mergeable) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_replaceText__SWIG_2(swigCPtr, start, end, text, language, undoable, mergeable);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Not virtual, unlike the aliased-String insertText.
  /// </summary>
  public bool insertText(string text, string language) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_insertText__SWIG_1(swigCPtr, text, language);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// System.string counterpart of insertTab(String).
  /// </summary>
  public bool insertTab(string language) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_insertTab__SWIG_1(swigCPtr, language);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// System.string counterpart of insertLineBreak(String).
  /// </summary>
  public bool insertLineBreak(string language) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_insertLineBreak__SWIG_1(swigCPtr, language);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Third addTextHyperlink overload. A null literal for text is ambiguous with the String overload
  /// and needs a cast.
  /// </summary>
  public bool addTextHyperlink(Hyperlink hyperlink, string text) {
    bool ret = CommonDotNetBEPINVOKE.TextSheetEditor_addTextHyperlink__SWIG_2(swigCPtr, Hyperlink.getCPtr(hyperlink), text);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}

}
