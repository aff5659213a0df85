/*
 * Wraps a native localizer whose text values pass as String wrappers around native string objects,
 * and lets a managed subclass serve the localizer's six virtual methods to native code. Managed
 * callers pass String handles into native calls and get each native result back wrapped in an
 * owning String. Native callers enter through the SwigDirector methods. These wrap incoming
 * pointers without ownership, call the virtual method and return the handle of its result. The
 * _localizer property reads and replaces one localizer held on the native side.
 */
namespace quarefen.wordbe;

using global::System;
using global::System.Runtime.InteropServices;

public class ILocalizer : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  /// <summary>
  /// One slot per virtual method, each null unless SwigDirectorConnect finds an override; keeping
  /// them in fields keeps the callbacks reachable while this wrapper lives.
  /// </summary>
  private SwigDelegateILocalizer_0 swigDelegate0;
  private SwigDelegateILocalizer_1 swigDelegate1;
  private SwigDelegateILocalizer_2 swigDelegate2;
  private SwigDelegateILocalizer_3 swigDelegate3;
  private SwigDelegateILocalizer_4 swigDelegate4;
  private SwigDelegateILocalizer_5 swigDelegate5;
  
  internal ILocalizer(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }
  
  internal static HandleRef getCPtr(ILocalizer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
  
  ~ILocalizer() {
    Dispose();
  }
  
  public virtual void Dispose() {
    // The lock stops a direct Dispose and the finalizer from both reaching the delete, and
    // clearing the flag and handle lets only the first call delete.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          WordBEDotNetPINVOKE.delete_ILocalizer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
  
  public virtual String localize(String lstr) {
    // The native result is wrapped with ownership true, so the returned String is responsible for
    // the native string it wraps.
    String ret = new String(WordBEDotNetPINVOKE.ILocalizer_localize__SWIG_0(swigCPtr, String.getCPtr(lstr)), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
  
  /// <summary>
  /// This overload has its own native entry point and its own callback slot, swigDelegate1.
  /// </summary>
  public virtual String localize(String lstr, String language) {
    String ret = new String(WordBEDotNetPINVOKE.ILocalizer_localize__SWIG_1(swigCPtr, String.getCPtr(lstr), String.getCPtr(language)), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual String getCurrentUILanguageIdentifier() {
    return new String(WordBEDotNetPINVOKE.ILocalizer_getCurrentUILanguageIdentifier(swigCPtr), true);
  }

  /// <summary>
  /// Unlike the other methods, this one takes managed strings and a long, though the result still
  /// comes back as an owning String.
  /// </summary>
  public virtual String getLocalizedDateTimeFromTemplate(string templateStr, long dateTime, string localeCode) {
    String ret = new String(WordBEDotNetPINVOKE.ILocalizer_getLocalizedDateTimeFromTemplate(swigCPtr, templateStr, dateTime, localeCode), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual String getDecimalSeparator(String locale) {
    String ret = new String(WordBEDotNetPINVOKE.ILocalizer_getDecimalSeparator(swigCPtr, String.getCPtr(locale)), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual String getGroupingSeparator(String locale) {
    String ret = new String(WordBEDotNetPINVOKE.ILocalizer_getGroupingSeparator(swigCPtr, String.getCPtr(locale)), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
  
  public static ILocalizer _localizer {
    get {
      IntPtr cPtr = WordBEDotNetPINVOKE.ILocalizer__localizer_get();
      // Every read builds a new non-owning wrapper, so two reads give distinct objects and
      // disposing one leaves the native localizer in place.
      return (cPtr == IntPtr.Zero) ? null : new ILocalizer(cPtr, false);
    } 
    set {
      // Assigning null passes a zero handle through getCPtr.
      WordBEDotNetPINVOKE.ILocalizer__localizer_set(ILocalizer.getCPtr(value));
    } 
  }
  

  /// <summary>
  /// The native object is created and owned first, and a pending native exception aborts
  /// construction before any callback is connected.
  /// </summary>
  public ILocalizer() : this(WordBEDotNetPINVOKE.new_ILocalizer(), true) {
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    SwigDirectorConnect();
  }

  private void SwigDirectorConnect() {
    // Both localize overloads share a name and the type arrays pick the overload, so overriding
    // only localize(String) sets swigDelegate0 and leaves swigDelegate1 null.
    if (SwigDerivedClassHasMethod("localize", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateILocalizer_0(SwigDirectorlocalize__SWIG_0);
    if (SwigDerivedClassHasMethod("localize", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateILocalizer_1(SwigDirectorlocalize__SWIG_1);
    if (SwigDerivedClassHasMethod("getCurrentUILanguageIdentifier", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateILocalizer_2(SwigDirectorgetCurrentUILanguageIdentifier);
    if (SwigDerivedClassHasMethod("getLocalizedDateTimeFromTemplate", swigMethodTypes3))
      swigDelegate3 = new SwigDelegateILocalizer_3(SwigDirectorgetLocalizedDateTimeFromTemplate);
    if (SwigDerivedClassHasMethod("getDecimalSeparator", swigMethodTypes4))
      swigDelegate4 = new SwigDelegateILocalizer_4(SwigDirectorgetDecimalSeparator);
    if (SwigDerivedClassHasMethod("getGroupingSeparator", swigMethodTypes5))
      swigDelegate5 = new SwigDelegateILocalizer_5(SwigDirectorgetGroupingSeparator);
    // Slots for methods without an override are passed as null.
    WordBEDotNetPINVOKE.ILocalizer_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5);
  }

  private bool SwigDerivedClassHasMethod(string methodName, global::System.Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    // For an override DeclaringType is the subclass, so IsSubclassOf is true; for a method
    // declared only here it is ILocalizer itself, so the result is false.
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ILocalizer));
    return hasDerivedMethod;
  }

  private IntPtr SwigDirectorlocalize__SWIG_0(IntPtr lstr) {
    // The incoming native string is wrapped without ownership so this wrapper never frees it, and
    // the handle of the override's result goes back to native code.
    return String.getCPtr(localize(new String(lstr, false))).Handle;
  }

  private IntPtr SwigDirectorlocalize__SWIG_1(IntPtr lstr, IntPtr language) {
    return String.getCPtr(localize(new String(lstr, false), new String(language, false))).Handle;
  }

  private IntPtr SwigDirectorgetCurrentUILanguageIdentifier() {
    return String.getCPtr(getCurrentUILanguageIdentifier()).Handle;
  }

  /// <summary>
  /// These two strings arrive through the UTF8Marshaler custom marshaler rather than as native
  /// String pointers, matching the string parameters of the managed method.
  /// </summary>
  private IntPtr SwigDirectorgetLocalizedDateTimeFromTemplate([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string templateStr, long dateTime, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string localeCode) {
    return String.getCPtr(getLocalizedDateTimeFromTemplate(templateStr, dateTime, localeCode)).Handle;
  }

  private IntPtr SwigDirectorgetDecimalSeparator(IntPtr locale) {
    return String.getCPtr(getDecimalSeparator(new String(locale, false))).Handle;
  }

  private IntPtr SwigDirectorgetGroupingSeparator(IntPtr locale) {
    return String.getCPtr(getGroupingSeparator(new String(locale, false))).Handle;
  }

  /// <summary>
  /// Arrays 0, 4 and 5 are equal; the method name passed with each tells them apart.
  /// </summary>
  private static global::System.Type[] swigMethodTypes0 = new global::System.Type[] { typeof(String) };
  private static global::System.Type[] swigMethodTypes1 = new global::System.Type[] { typeof(String), typeof(String) };
  private static global::System.Type[] swigMethodTypes2 = new global::System.Type[] {  };
  private static global::System.Type[] swigMethodTypes3 = new global::System.Type[] { typeof(string), typeof(long), typeof(string) };
  private static global::System.Type[] swigMethodTypes4 = new global::System.Type[] { typeof(String) };
  private static global::System.Type[] swigMethodTypes5 = new global::System.Type[] { typeof(String) };
  /// <summary>
  /// These signatures fix how native code calls back: String values cross as raw pointers, except
  /// the template and locale arguments of delegate 3.
  /// </summary>
  public delegate IntPtr SwigDelegateILocalizer_0(IntPtr lstr);
  public delegate IntPtr SwigDelegateILocalizer_1(IntPtr lstr, IntPtr language);
  public delegate IntPtr SwigDelegateILocalizer_2();
  public delegate IntPtr SwigDelegateILocalizer_3([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string templateStr, long dateTime, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string localeCode);
  public delegate IntPtr SwigDelegateILocalizer_4(IntPtr locale);
  public delegate IntPtr SwigDelegateILocalizer_5(IntPtr locale);
}
