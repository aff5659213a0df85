/*
 * Wraps a native shape-properties object held by pointer. Each property getter and setter calls
 * straight into the native layer through CommonDotNetBEPINVOKE, and enum values cross that
 * boundary as plain int casts. An instance either owns its native object (the parameterless
 * constructor) or borrows one passed in with cMemoryOwn false. Dispose, called directly or from
 * the finalizer, deletes only an owned object and then zeroes the handle.
 */
namespace DocumentLibrary {
using System;
using System.Runtime.InteropServices;

public class PowerpointShapeProps : IDisposable {
  /// <summary>
  /// HandleRef keeps this wrapper reachable for the length of each native call, so the finalizer
  /// cannot free the object in mid-call.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public PowerpointShapeProps(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(PowerpointShapeProps obj) {
    // A null wrapper maps to a zero handle, so native code receives a null pointer and this call
    // does not throw.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PowerpointShapeProps() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Clearing the flag before the delete, then zeroing the handle, means a repeated Dispose
          // never deletes the native object twice.
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_PowerpointShapeProps(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // This runs even when the handle is already zero, so once disposed the finalizer will not
      // run.
      GC.SuppressFinalize(this);
    }
  }

  public int _placementIdx {
    set {
      CommonDotNetBEPINVOKE.PowerpointShapeProps__placementIdx_set(swigCPtr, value);
    } 
    get {
      return CommonDotNetBEPINVOKE.PowerpointShapeProps__placementIdx_get(swigCPtr);
    } 
  }

  public bool _hasCustomPrompt {
    set {
      CommonDotNetBEPINVOKE.PowerpointShapeProps__hasCustomPrompt_set(swigCPtr, value);
    } 
    get {
      return CommonDotNetBEPINVOKE.PowerpointShapeProps__hasCustomPrompt_get(swigCPtr);
    } 
  }

  public PowerpointShapeProps.PlaceholderType _placeholderType {
    set {
      CommonDotNetBEPINVOKE.PowerpointShapeProps__placeholderType_set(swigCPtr, (int)value);
    } 
    get {
      return (PowerpointShapeProps.PlaceholderType)CommonDotNetBEPINVOKE.PowerpointShapeProps__placeholderType_get(swigCPtr);
    } 
  }

  public PowerpointShapeProps.PlaceholderSize _placeholderSize {
    set {
      CommonDotNetBEPINVOKE.PowerpointShapeProps__placeholderSize_set(swigCPtr, (int)value);
    } 
    get {
      return (PowerpointShapeProps.PlaceholderSize)CommonDotNetBEPINVOKE.PowerpointShapeProps__placeholderSize_get(swigCPtr);
    } 
  }

  public PowerpointShapeProps.PlaceholderOrientation _placeholderOrientation {
    set {
      CommonDotNetBEPINVOKE.PowerpointShapeProps__placeholderOrientation_set(swigCPtr, (int)value);
    } 
    get {
      return (PowerpointShapeProps.PlaceholderOrientation)CommonDotNetBEPINVOKE.PowerpointShapeProps__placeholderOrientation_get(swigCPtr);
    } 
  }

  public void serialize(SWIGTYPE_p_quarefen__Serializer serializer) {
    CommonDotNetBEPINVOKE.PowerpointShapeProps_serialize(swigCPtr, SWIGTYPE_p_quarefen__Serializer.getCPtr(serializer));
    // Native errors are recorded as pending instead of unwinding through native frames, and this
    // check rethrows them as a .NET exception right after the call.
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void deserialize(SWIGTYPE_p_quarefen__Deserializer deserializer) {
    CommonDotNetBEPINVOKE.PowerpointShapeProps_deserialize(swigCPtr, SWIGTYPE_p_quarefen__Deserializer.getCPtr(deserializer));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Creates a fresh native object and takes ownership, so Dispose will delete it.
  /// </summary>
  public PowerpointShapeProps() : this(CommonDotNetBEPINVOKE.new_PowerpointShapeProps(), true) {
  }

  public enum PlaceholderOrientation {
    PO_HORIZONTAL,
    PO_VERTICAL
  }

  public enum PlaceholderSize {
    Full,
    Half,
    Quarter
  }

  /// <summary>
  /// The getter casts the raw native int, so a number not listed here still comes back as an
  /// unnamed PlaceholderType value.
  /// </summary>
  public enum PlaceholderType {
    Invalid = -1,
    None = 0,
    MasterDate = 1,
    MasterSlideNumber = 2,
    MasterFooter = 3,
    MasterHeader = 4,
    NotesSlideImage = 5,
    Title = 6,
    Body = 7,
    CenteredTitle = 8,
    Subtitle = 9,
    Object = 10,
    Graph = 11,
    Table = 12,
    ClipArt = 13,
    OrganizationChart = 14,
    MediaClip = 15,
    Picture = 16
  }

}

}
