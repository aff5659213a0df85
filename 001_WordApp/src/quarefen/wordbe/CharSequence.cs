namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>quarefen::CharSequence</b> proxy class: the engine's pointer, handed between its calls.</br>
 /// </summary>
 public class CharSequence {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public CharSequence(System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  protected CharSequence() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  internal static System.Runtime.InteropServices.HandleRef getCPtr(CharSequence obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }
}
