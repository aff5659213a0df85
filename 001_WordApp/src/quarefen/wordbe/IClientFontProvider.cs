/*
 * Wraps a native font-provider object so managed code can ask it for a font file path, and lets a
 * managed subclass answer that request when native code calls it. The public constructor creates a
 * native object owned by this wrapper. It then runs SwigDirectorConnect, which gives native code a
 * getFontPath callback only when a subclass overrides that method. The static setter and getter
 * register and read back a provider held on the native side, and wrappers returned by the getter
 * do not own the native object. Dispose deletes an owned native object at most once, whether
 * called directly or from the finalizer.
 */
namespace quarefen.wordbe;

using global::System;
using global::System.Runtime.InteropServices;

public class IClientFontProvider : IDisposable {
  /// <summary>
  /// HandleRef keeps this wrapper reachable for the length of each native call that receives it;
  /// Dispose resets it to a zero handle.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// When true, Dispose deletes the native object; false for wrappers around objects owned
  /// elsewhere.
  /// </summary>
  protected bool swigCMemOwn;
  /// <summary>
  /// Stays null unless a subclass overrides getFontPath; holding it in a field keeps the callback
  /// given to native code reachable while this wrapper lives.
  /// </summary>
  private SwigDelegateIClientFontProvider_0 swigDelegate0;
  
  internal IClientFontProvider(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }
  
  /// <summary>
  /// A null wrapper maps to a zero handle, so native code receives a null pointer instead of
  /// managed code throwing.
  /// </summary>
  internal static HandleRef getCPtr(IClientFontProvider obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
  
  ~IClientFontProvider() {
    Dispose();
  }
  
  public virtual void Dispose() {
    lock(this) {
      // Ownership is cleared before the delete, so a second Dispose, including the one from the
      // finalizer, cannot delete the same object twice.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          WordBEDotNetPINVOKE.delete_IClientFontProvider(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
  
  public virtual string getFontPath(string fontName, SWIGTYPE_p_SkFontStyle__Weight fontWeight, SWIGTYPE_p_SkFontStyle__Width arg2, SWIGTYPE_p_SkFontStyle__Slant slant) {
    string ret = WordBEDotNetPINVOKE.IClientFontProvider_getFontPath(swigCPtr, fontName, SWIGTYPE_p_SkFontStyle__Weight.getCPtr(fontWeight), SWIGTYPE_p_SkFontStyle__Width.getCPtr(arg2), SWIGTYPE_p_SkFontStyle__Slant.getCPtr(slant));
    // A native failure during the call is recorded as a pending exception and rethrown here in
    // place of returning ret.
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static void setClientFontProvider(IClientFontProvider fontProvider) {
    WordBEDotNetPINVOKE.IClientFontProvider_setClientFontProvider(IClientFontProvider.getCPtr(fontProvider));
  }

  public static IClientFontProvider getClientFontProvider() {
    IntPtr cPtr = WordBEDotNetPINVOKE.IClientFontProvider_getClientFontProvider();
    // Each call builds a fresh non-owning wrapper, so disposing the result never deletes the
    // registered provider.
    return (cPtr == IntPtr.Zero) ? null : new IClientFontProvider(cPtr, false);
  }
  

  public IClientFontProvider() : this(WordBEDotNetPINVOKE.new_IClientFontProvider(), true) {
    // Checked before connecting callbacks, so a failed native construction throws instead of
    // wiring callbacks to it.
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    SwigDirectorConnect();
  }

  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("getFontPath", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateIClientFontProvider_0(SwigDirectorgetFontPath);
    WordBEDotNetPINVOKE.IClientFontProvider_director_connect(swigCPtr, swigDelegate0);
  }

  private bool SwigDerivedClassHasMethod(string methodName, global::System.Type[] methodTypes) {
    // DeclaringType is the subclass only when it overrides the method; for a plain
    // IClientFontProvider it is the class itself, for which IsSubclassOf is false, so no callback
    // is connected.
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(IClientFontProvider));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Native code calls this through swigDelegate0, and fontName and the returned path are converted
  /// by the UTF8Marshaler custom marshaler.
  /// </summary>
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  private string SwigDirectorgetFontPath([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string fontName, IntPtr fontWeight, IntPtr arg2, IntPtr slant) {
    // The raw style pointers are wrapped with ownership false, so these wrappers never free native
    // values; the virtual call reaches the subclass override.
    return getFontPath(fontName, new SWIGTYPE_p_SkFontStyle__Weight(fontWeight, false), new SWIGTYPE_p_SkFontStyle__Width(arg2, false), new SWIGTYPE_p_SkFontStyle__Slant(slant, false));
  }

  /// <summary>
  /// Must list getFontPath's exact parameter types, or the reflection lookup does not find the
  /// overload.
  /// </summary>
  private static global::System.Type[] swigMethodTypes0 = new global::System.Type[] { typeof(string), typeof(SWIGTYPE_p_SkFontStyle__Weight), typeof(SWIGTYPE_p_SkFontStyle__Width), typeof(SWIGTYPE_p_SkFontStyle__Slant) };
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  public delegate string SwigDelegateIClientFontProvider_0([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string fontName, IntPtr fontWeight, IntPtr arg2, IntPtr slant);
}
