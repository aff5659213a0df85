/*
 * Holds display settings in a native object: width, height, maximum image size and two
 * vector-output switches. Every property get or set crosses to native code, so nothing is cached
 * on the C# side. Instances come from the constructors or from the two static factories. Each of
 * these creates a native object that the new wrapper owns and that Dispose deletes.
 */
namespace DocumentLibrary {
  using System;
  using System.Runtime.InteropServices;

  public class DisplayInfo : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    /// <summary>
    /// With cMemoryOwn false the wrapper never deletes cPtr, and the caller stays responsible for
    /// the native object's lifetime.
    /// </summary>
    public DisplayInfo(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(DisplayInfo obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~DisplayInfo() {
      Dispose();
    }

    public virtual void Dispose() {
      lock(this) {
        // Clearing swigCMemOwn before delete_DisplayInfo, and then zeroing the handle, make
        // repeated Dispose calls do nothing further. This includes the call from the finalizer.
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            CommonDotNetBEPINVOKE.delete_DisplayInfo(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        GC.SuppressFinalize(this);
      }
    }

    public int _displayWidth {
      set {
        // The value goes straight to the native field, with no range check on this side.
        CommonDotNetBEPINVOKE.DisplayInfo__displayWidth_set(swigCPtr, value);
      } 
      get {
        int ret = CommonDotNetBEPINVOKE.DisplayInfo__displayWidth_get(swigCPtr);
        return ret;
      } 
    }

    public int _displayHeight {
      set {
        CommonDotNetBEPINVOKE.DisplayInfo__displayHeight_set(swigCPtr, value);
      } 
      get {
        int ret = CommonDotNetBEPINVOKE.DisplayInfo__displayHeight_get(swigCPtr);
        return ret;
      } 
    }

    /// <summary>
    /// Unsigned, so a negative value can never be passed from this side.
    /// </summary>
    public uint _maxImageSize {
      set {
        CommonDotNetBEPINVOKE.DisplayInfo__maxImageSize_set(swigCPtr, value);
      } 
      get {
        uint ret = CommonDotNetBEPINVOKE.DisplayInfo__maxImageSize_get(swigCPtr);
        return ret;
      } 
    }

    public bool _vectorOutput {
      set {
        CommonDotNetBEPINVOKE.DisplayInfo__vectorOutput_set(swigCPtr, value);
      } 
      get {
        bool ret = CommonDotNetBEPINVOKE.DisplayInfo__vectorOutput_get(swigCPtr);
        return ret;
      } 
    }

    public bool _rasterizeTransformedVectorImages {
      set {
        CommonDotNetBEPINVOKE.DisplayInfo__rasterizeTransformedVectorImages_set(swigCPtr, value);
      } 
      get {
        bool ret = CommonDotNetBEPINVOKE.DisplayInfo__rasterizeTransformedVectorImages_get(swigCPtr);
        return ret;
      } 
    }

    /// <summary>
    /// Returns a new wrapper that owns its native object, so the caller should Dispose it. Each
    /// call yields a separate wrapper.
    /// </summary>
    public static DisplayInfo defaultPDFInfo() {
      DisplayInfo ret = new DisplayInfo(CommonDotNetBEPINVOKE.DisplayInfo_defaultPDFInfo(), true);
      return ret;
    }

    public static DisplayInfo defaultScreenInfo() {
      DisplayInfo ret = new DisplayInfo(CommonDotNetBEPINVOKE.DisplayInfo_defaultScreenInfo(), true);
      return ret;
    }

    /// <summary>
    /// Both constructors pass ownership true, so the native object lives until Dispose or
    /// finalization.
    /// </summary>
    public DisplayInfo() : this(CommonDotNetBEPINVOKE.new_DisplayInfo__SWIG_0(), true) {
    }

    /// <summary>
    /// _rasterizeTransformedVectorImages is not a parameter here; set it through its property after
    /// construction.
    /// </summary>
    public DisplayInfo(int displayWidth, int displayHeight, uint maxImageSize, bool vectorOutput) : this(CommonDotNetBEPINVOKE.new_DisplayInfo__SWIG_1(displayWidth, displayHeight, maxImageSize, vectorOutput), true) {
    }

  }

}
