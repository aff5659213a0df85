namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>quarefen::String</b> proxy class: the engine's pointer, handed between its calls.</br>
 /// </summary>
 public class String {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public String(System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  protected String() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  internal static System.Runtime.InteropServices.HandleRef getCPtr(String obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }
}
