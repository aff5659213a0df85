/*
 * Holds a native pointer as an opaque handle with no other behaviour, and getCPtr passes it on to
 * interop calls, giving a zero pointer when the wrapper is null.
 */
namespace DocumentLibrary {
    using System;
    using System.Runtime.InteropServices;
    
    public class SWIGTYPE_p_std__vectorT_quarefen__shapes__TextPiece_t {
      private HandleRef swigCPtr;
    
      /// <summary>
      /// The second argument is not used; the HandleRef keeps this wrapper alive while a call uses
      /// the pointer.
      /// </summary>
      public SWIGTYPE_p_std__vectorT_quarefen__shapes__TextPiece_t(IntPtr cPtr, bool futureUse) {
        swigCPtr = new HandleRef(this, cPtr);
      }
    
      public SWIGTYPE_p_std__vectorT_quarefen__shapes__TextPiece_t() {
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    
      public static HandleRef getCPtr(SWIGTYPE_p_std__vectorT_quarefen__shapes__TextPiece_t obj) {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
      }
    }
    
}
