namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>SkFontStyle::Slant</b> proxy class: the engine's pointer, handed between its calls.</br>
 /// </summary>
 public class SWIGTYPE_p_SkFontStyle__Slant {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public SWIGTYPE_p_SkFontStyle__Slant(System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_SkFontStyle__Slant() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  internal static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_SkFontStyle__Slant obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }
}
