namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>quarefen::shapes::AutoShapes</b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>quarefen::shapes::AutoShapes</u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>p.quarefen::shapes::AutoShapes</b>.</br>
 /// </summary>
 public class SWIGTYPE_p_quarefen__shapes__AutoShapes {
  /// <summary>
  /// Only the constructors assign this field, so one instance always maps to the same native
  /// address. The class has no finalizer or Dispose, so dropping a wrapper never frees or releases
  /// the native object. Whoever produced the address decides how long it stays valid.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_quarefen__shapes__AutoShapes(nint cPtr, bool futureUse) {
    // The wrapper is passed as the handle's wrapper object, so the garbage collector keeps this
    // instance alive until a platform invoke call that receives the handle has returned. A cPtr of
    // zero is accepted and reaches native code as a null pointer.
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_quarefen__shapes__AutoShapes() {
    // No wrapper object is attached, so nothing is kept alive for this handle. getCPtr returns the
    // same zero handle it gives for a null reference.
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__AutoShapes obj) {
    // A null argument becomes a zero handle instead of throwing, so native code receives a null
    // pointer. A non-null wrapper does not prove a nonzero pointer, because the default
    // constructor and a zero cPtr both hold zero.
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>quarefen::section_properties_getter::getter</b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>quarefen::section_properties_getter::getter</u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>p.quarefen::section_properties_getter::getter</b>.</br>
 /// </summary>
 public class SWIGTYPE_p_quarefen__section_properties_getter__getter {
  /// <summary>
  /// The getter is used only by address. Its lifetime and state are owned by native code, and this
  /// class never frees it.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_quarefen__section_properties_getter__getter(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_quarefen__section_properties_getter__getter() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_quarefen__section_properties_getter__getter obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>std::string_view</b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>std::string_view</u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>p.std::string_view</b>.</br>
 /// </summary>
 public class SWIGTYPE_p_std__string_view {
  /// <summary>
  /// Only the address of a std::string_view is held, with no copy of its characters. The text it
  /// views must therefore stay alive on the native side for as long as the handle is used.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_std__string_view(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_std__string_view() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_std__string_view obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>quarefen::msw_thicknessT<quarefen::MeasureTypeT<float,quarefen::DeclaredMeasureTypes::PixelsType_t> ></b> serialization/deserialization proxy
 /// class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>quarefen::msw_thicknessT<quarefen::MeasureTypeT<float,quarefen::DeclaredMeasureTypes::PixelsType_t>
 /// ></u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'):
 /// <b>quarefen::msw_thicknessT<quarefen::MeasureTypeT<float,quarefen::DeclaredMeasureTypes::PixelsType_t> ></b>.</br>
 /// </summary>
 public class SWIGTYPE_p_quarefen__msw_thicknessT_quarefen__MeasureTypeT_float_quarefen__DeclaredMeasureTypes__PixelsType_t_t {
  /// <summary>
  /// The thickness is held natively in pixel-typed float measures. The wrapper stores only the
  /// address and never converts or copies the values.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_quarefen__msw_thicknessT_quarefen__MeasureTypeT_float_quarefen__DeclaredMeasureTypes__PixelsType_t_t(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_quarefen__msw_thicknessT_quarefen__MeasureTypeT_float_quarefen__DeclaredMeasureTypes__PixelsType_t_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_quarefen__msw_thicknessT_quarefen__MeasureTypeT_float_quarefen__DeclaredMeasureTypes__PixelsType_t_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>boost::shared_ptr<quarefen::shapes::IShapesContainer const></b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>boost::shared_ptr<quarefen::shapes::IShapesContainer const></u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>boost::shared_ptr<quarefen::shapes::IShapesContainer const></b>.</br>
 /// </summary>
 public class SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__IShapesContainer_const_t {
  /// <summary>
  /// The address is that of the shared pointer object itself, not of the container it manages.
  /// Holding this wrapper adds no reference count, so that shared pointer must outlive every native
  /// call made with the handle.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__IShapesContainer_const_t(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__IShapesContainer_const_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__IShapesContainer_const_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>boost::shared_ptr<quarefen::shapes::Hyperlink></b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>boost::shared_ptr<quarefen::shapes::Hyperlink></u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>boost::shared_ptr<quarefen::shapes::Hyperlink></b>.</br>
 /// </summary>
 public class SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t {
  /// <summary>
  /// As with the other shared pointer handles, keeping this wrapper reachable does not keep the
  /// hyperlink alive. Only the native shared pointer at this address does that.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>boost::shared_ptr<quarefen::shapes::Shape></b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>boost::shared_ptr<quarefen::shapes::Shape></u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>boost::shared_ptr<quarefen::shapes::Shape></b>.</br>
 /// </summary>
 public class SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Shape_t {
  /// <summary>
  /// The wrapper copies nothing from the shape. Every read or change goes through native calls
  /// using this address, so the shared pointer behind it must still exist when those calls run.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Shape_t(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Shape_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Shape_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>SkFontStyle::Weight</b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>SkFontStyle::Weight</u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>p.SkFontStyle::Weight</b>.</br>
 /// </summary>
 public class SWIGTYPE_p_SkFontStyle__Weight {
  /// <summary>
  /// The handle points at a native Weight value. This class offers no way to read or set it, so any
  /// change happens only in native code.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_SkFontStyle__Weight(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_SkFontStyle__Weight() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_SkFontStyle__Weight obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>std::vector<quarefen::CharsetInfo></b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>std::vector<quarefen::CharsetInfo></u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>std::vector<quarefen::CharsetInfo></b>.</br>
 /// </summary>
 public class SWIGTYPE_p_std__vectorT_quarefen__CharsetInfo_t {
  /// <summary>
  /// No element access or size is exposed here. The vector's contents are read or changed only
  /// through native calls that take this handle.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_std__vectorT_quarefen__CharsetInfo_t(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_std__vectorT_quarefen__CharsetInfo_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_std__vectorT_quarefen__CharsetInfo_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>boost::shared_ptr<quarefen::word::WebViewController></b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>boost::shared_ptr<quarefen::word::WebViewController></u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>boost::shared_ptr<quarefen::word::WebViewController></b>.</br>
 /// </summary>
 public class SWIGTYPE_p_boost__shared_ptrT_quarefen__word__WebViewController_t {
  /// <summary>
  /// The controller's lifetime is governed by the native shared pointer, not by this wrapper.
  /// Collecting the wrapper leaves the controller untouched.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__word__WebViewController_t(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__word__WebViewController_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__word__WebViewController_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>std::shared_ptr<quarefen::collab::IClientSideStack>const</b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>std::shared_ptr<quarefen::collab::IClientSideStack>const</u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>std::shared_ptr<quarefen::collab::IClientSideStack>const</b>.</br>
 /// </summary>
 public class SWIGTYPE_p_std__shared_ptrT_quarefen__collab__IClientSideStack_t {
  /// <summary>
  /// This addresses a std::shared_ptr, not a boost::shared_ptr. The handle carries no type
  /// information, so passing it to a native function expecting the boost form is not caught at run
  /// time.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_std__shared_ptrT_quarefen__collab__IClientSideStack_t(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_std__shared_ptrT_quarefen__collab__IClientSideStack_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_std__shared_ptrT_quarefen__collab__IClientSideStack_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>boost::shared_ptr<quarefen::IWordThemeProvider></b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>boost::shared_ptr<quarefen::IWordThemeProvider></u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>boost::shared_ptr<quarefen::IWordThemeProvider></b>.</br>
 /// </summary>
 public class SWIGTYPE_p_boost__shared_ptrT_quarefen__IWordThemeProvider_t {
  /// <summary>
  /// The theme provider is reached only through this address. Reference counting stays entirely on
  /// the native side, and this class never touches it.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__IWordThemeProvider_t(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_quarefen__IWordThemeProvider_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__IWordThemeProvider_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}

namespace quarefen.wordbe {

 /// <summary>
 /// <br><b>SkFontStyle::Width</b> serialization/deserialization proxy class.</br>
 /// <br>Underlaying namespace C++ class is: <b><u>SkFontStyle::Width</u></b>.</br>
 /// <br>Full underlaying namespace type name (a.k.a. 'cookie'): <b>p.SkFontStyle::Width</b>.</br>
 /// </summary>
 public class SWIGTYPE_p_SkFontStyle__Width {
  /// <summary>
  /// Same rule as the Weight handle: the Width value is only reachable through native calls, and a
  /// zero handle means no value is supplied.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Only serialization/deserialization constructor. Do NOT use.
  /// </summary>
  public SWIGTYPE_p_SkFontStyle__Width(nint cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// For internal use only. Default constructor.
  /// </summary>
  public SWIGTYPE_p_SkFontStyle__Width() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
  }

  /// <summary>
  /// For internal use only. Marshalling method.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_SkFontStyle__Width obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }
 }

}
