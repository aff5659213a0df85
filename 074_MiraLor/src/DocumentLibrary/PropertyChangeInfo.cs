/*
 * Pairs two native collections inside one native object: a vector of shared TextProp pointers and
 * an IntVector of property IDs. The getters wrap the native member pointers without taking
 * ownership. The setters pass the given wrapper's native pointer to native code.
 */
namespace DocumentLibrary {
  using System;
  using System.Runtime.InteropServices;

  public class PropertyChangeInfo : IDisposable {
    /// <summary>
    /// Handle to the native object; getCPtr returns it so other wrappers can pass this object to
    /// native calls.
    /// </summary>
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public PropertyChangeInfo(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(PropertyChangeInfo obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~PropertyChangeInfo() {
      Dispose();
    }

    public virtual void Dispose() {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            CommonDotNetBEPINVOKE.delete_PropertyChangeInfo(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        GC.SuppressFinalize(this);
      }
    }

    public SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__shapes__TextProp_t_t _props {
      set {
        // A null value becomes a zero handle through getCPtr.
        CommonDotNetBEPINVOKE.PropertyChangeInfo__props_set(swigCPtr, SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__shapes__TextProp_t_t.getCPtr(value));
      } 
      get {
        IntPtr cPtr = CommonDotNetBEPINVOKE.PropertyChangeInfo__props_get(swigCPtr);
        // The wrapper is built with ownership false, so disposing it never deletes the vector held
        // by this object. A zero pointer yields null.
        SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__shapes__TextProp_t_t ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__shapes__TextProp_t_t(cPtr, false);
        // Passes the non-owning wrapper and this object to CommonDotNetBE.SwigKeepOwnerAlive,
        // since the wrapper points at data held by this object.
        CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
        return ret;
      } 
    }

    public IntVector _propIDs {
      set {
        CommonDotNetBEPINVOKE.PropertyChangeInfo__propIDs_set(swigCPtr, IntVector.getCPtr(value));
      } 
      get {
        IntPtr cPtr = CommonDotNetBEPINVOKE.PropertyChangeInfo__propIDs_get(swigCPtr);
        IntVector ret = (cPtr == IntPtr.Zero) ? null : new IntVector(cPtr, false);
        CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
        return ret;
      } 
    }

    /// <summary>
    /// Creates an owned native object, which Dispose or the finalizer deletes.
    /// </summary>
    public PropertyChangeInfo() : this(CommonDotNetBEPINVOKE.new_PropertyChangeInfo(), true) {
    }

  }

}
