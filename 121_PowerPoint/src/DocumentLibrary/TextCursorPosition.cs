/*
 * Holds a native text cursor position made of a character index, a flag for line-end display when
 * the position is ambiguous, and a text direction. Each constructor overload calls its own native
 * constructor, which fills in any arguments that are left out. Besides the getters, the class
 * compares two positions visually and reads or writes itself through native serializer objects.
 * Errors raised in native code come back as pending exceptions that are rethrown after the call.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class TextCursorPosition : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal TextCursorPosition(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(TextCursorPosition obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TextCursorPosition() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_TextCursorPosition(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Values cross the native boundary as ints; EUnknown is -1 and the others count up from 0, so
  /// ERightToLeftDigits is 2.
  /// </summary>
  public enum TextDirection {
    EUnknown = -1,
    ELeftToRight = 0,
    ERightToLeft = ELeftToRight + 1,
    ERightToLeftDigits = ERightToLeft + 1
  }

  public TextCursorPosition(int textPos, bool displayAtLineEndIfAmbiguous, TextDirection textDirection) : this(PowerPointMidPINVOKE.new_TextCursorPosition__SWIG_0(textPos, displayAtLineEndIfAmbiguous, (int)textDirection), true) {
  }

  /// <summary>
  /// Omitted arguments are filled in by the native constructor, not by this code.
  /// </summary>
  public TextCursorPosition(int textPos, bool displayAtLineEndIfAmbiguous) : this(PowerPointMidPINVOKE.new_TextCursorPosition__SWIG_1(textPos, displayAtLineEndIfAmbiguous), true) {
  }

  public TextCursorPosition(int textPos) : this(PowerPointMidPINVOKE.new_TextCursorPosition__SWIG_2(textPos), true) {
  }

  public TextCursorPosition() : this(PowerPointMidPINVOKE.new_TextCursorPosition__SWIG_3(), true) {
  }

  public int getTextPosition() {
    int ret = PowerPointMidPINVOKE.TextCursorPosition_getTextPosition(swigCPtr);
    return ret;
  }

  public bool shouldDisplayAtLineEndIfAmbiguous() {
    bool ret = PowerPointMidPINVOKE.TextCursorPosition_shouldDisplayAtLineEndIfAmbiguous(swigCPtr);
    return ret;
  }

  public TextDirection getTextDirection() {
    // The native int is cast back without a range check, so a value outside this enum still
    // becomes a TextDirection.
    TextDirection ret = (TextDirection)PowerPointMidPINVOKE.TextCursorPosition_getTextDirection(swigCPtr);
    return ret;
  }

  public bool visuallyDiffers(TextCursorPosition other) {
    // A null other is passed as a zero pointer; any native error surfaces as the exception thrown
    // on the next line.
    bool ret = PowerPointMidPINVOKE.TextCursorPosition_visuallyDiffers(swigCPtr, TextCursorPosition.getCPtr(other));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void serialize(SWIGTYPE_p_quarefen__Serializer serializer) {
    PowerPointMidPINVOKE.TextCursorPosition_serialize(swigCPtr, SWIGTYPE_p_quarefen__Serializer.getCPtr(serializer));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void deserialize(SWIGTYPE_p_quarefen__Deserializer deserializer) {
    PowerPointMidPINVOKE.TextCursorPosition_deserialize(swigCPtr, SWIGTYPE_p_quarefen__Deserializer.getCPtr(deserializer));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
