namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>quarefen::File</b> proxy class: the engine's pointer, handed between its calls.</br>
 /// </summary>
 public class File {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public File(System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  protected File() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  internal static System.Runtime.InteropServices.HandleRef getCPtr(File obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }
}
