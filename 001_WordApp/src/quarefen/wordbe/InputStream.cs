namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>quarefen::InputStream</b> proxy class: the engine's pointer, handed between its calls.</br>
 /// </summary>
 public class InputStream {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public InputStream(System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  protected InputStream() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  internal static System.Runtime.InteropServices.HandleRef getCPtr(InputStream obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }
}
