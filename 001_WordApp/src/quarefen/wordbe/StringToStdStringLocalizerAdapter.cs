/*
 * Wraps a native localizer adapter whose API uses plain managed strings, and lets a managed
 * subclass implement its six virtual methods for native code. Managed callers reach native entry
 * points directly and get strings back, with native failures rethrown from pending exceptions. The
 * public constructor creates an owned native object and runs SwigDirectorConnect, which gives
 * native code a callback only for each method a subclass overrides. Native calls then enter
 * through the SwigDirector methods and are forwarded to the virtual methods, with strings
 * converted by the UTF8Marshaler custom marshaler. The static setLocalizer passes an adapter's
 * native pointer to native code.
 */
namespace quarefen.wordbe;

using global::System;
using global::System.Runtime.InteropServices;

public class StringToStdStringLocalizerAdapter : IDisposable {
  /// <summary>
  /// HandleRef keeps this wrapper reachable for the length of each native call that receives it.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True for objects made by the public constructor; while it is set, Dispose deletes the native
  /// object.
  /// </summary>
  protected bool swigCMemOwn;
  /// <summary>
  /// Slots 0 and 1 serve the two localizeString overloads, 2 the UI language, 3 the date template,
  /// and 4 and 5 the separators; each stays null unless overridden.
  /// </summary>
  private SwigDelegateStringToStdStringLocalizerAdapter_0 swigDelegate0;
  private SwigDelegateStringToStdStringLocalizerAdapter_1 swigDelegate1;
  private SwigDelegateStringToStdStringLocalizerAdapter_2 swigDelegate2;
  private SwigDelegateStringToStdStringLocalizerAdapter_3 swigDelegate3;
  private SwigDelegateStringToStdStringLocalizerAdapter_4 swigDelegate4;
  private SwigDelegateStringToStdStringLocalizerAdapter_5 swigDelegate5;
  
  /// <summary>
  /// Pass cMemoryOwn false when another party frees the native object, or Dispose would delete it.
  /// </summary>
  internal StringToStdStringLocalizerAdapter(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }
  
  /// <summary>
  /// A null wrapper maps to a zero handle, which is how setLocalizer(null) reaches native code.
  /// </summary>
  internal static HandleRef getCPtr(StringToStdStringLocalizerAdapter obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
  
  /// <summary>
  /// The finalizer runs the same Dispose, so an owning wrapper that was never disposed still
  /// deletes its native object when collected.
  /// </summary>
  ~StringToStdStringLocalizerAdapter() {
    Dispose();
  }
  
  public virtual void Dispose() {
    lock(this) {
      // A zero handle means the wrapper is already disposed or was never bound, so only
      // SuppressFinalize runs.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Cleared before the delete, so a repeated call cannot delete the object twice.
          swigCMemOwn = false;
          WordBEDotNetPINVOKE.delete_StringToStdStringLocalizerAdapter(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
  
  /// <summary>
  /// Only the native pointer is passed, and nothing here keeps the managed adapter reachable; if an
  /// owning adapter is collected, its finalizer deletes the native object.
  /// </summary>
  public static void setLocalizer(StringToStdStringLocalizerAdapter localizer) {
    WordBEDotNetPINVOKE.StringToStdStringLocalizerAdapter_setLocalizer(StringToStdStringLocalizerAdapter.getCPtr(localizer));
  }

  public virtual string localizeString(string lstr) {
    // A native error sets a pending exception during the call, and it is rethrown here instead of
    // returning ret.
    string ret = WordBEDotNetPINVOKE.StringToStdStringLocalizerAdapter_localizeString__SWIG_0(swigCPtr, lstr);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual string localizeString(string lstr, string language) {
    string ret = WordBEDotNetPINVOKE.StringToStdStringLocalizerAdapter_localizeString__SWIG_1(swigCPtr, lstr, language);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual string getCurrentUILanguage() {
    return WordBEDotNetPINVOKE.StringToStdStringLocalizerAdapter_getCurrentUILanguage(swigCPtr);
  }

  /// <summary>
  /// dateTime is passed through unchanged as a long, alongside the template and locale strings.
  /// </summary>
  public virtual string getLocalizedDateTimeFromTemplateInString(string templateStr, long dateTime, string localeCode) {
    string ret = WordBEDotNetPINVOKE.StringToStdStringLocalizerAdapter_getLocalizedDateTimeFromTemplateInString(swigCPtr, templateStr, dateTime, localeCode);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual string getDecimalSeparatorInString(string localeCode) {
    string ret = WordBEDotNetPINVOKE.StringToStdStringLocalizerAdapter_getDecimalSeparatorInString(swigCPtr, localeCode);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual string getGroupingSeparatorInString(string localeCode) {
    string ret = WordBEDotNetPINVOKE.StringToStdStringLocalizerAdapter_getGroupingSeparatorInString(swigCPtr, localeCode);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
  

  /// <summary>
  /// The native object is created and owned first, and callbacks are connected only after the
  /// pending-exception check, so a failed construction connects nothing.
  /// </summary>
  public StringToStdStringLocalizerAdapter() : this(WordBEDotNetPINVOKE.new_StringToStdStringLocalizerAdapter(), true) {
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    SwigDirectorConnect();
  }

  private void SwigDirectorConnect() {
    // A subclass that overrides only localizeString(string) matches this one-string array, so
    // swigDelegate0 is set and swigDelegate1 stays null because the two-string overload is still
    // declared only here.
    if (SwigDerivedClassHasMethod("localizeString", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateStringToStdStringLocalizerAdapter_0(SwigDirectorlocalizeString__SWIG_0);
    if (SwigDerivedClassHasMethod("localizeString", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateStringToStdStringLocalizerAdapter_1(SwigDirectorlocalizeString__SWIG_1);
    if (SwigDerivedClassHasMethod("getCurrentUILanguage", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateStringToStdStringLocalizerAdapter_2(SwigDirectorgetCurrentUILanguage);
    if (SwigDerivedClassHasMethod("getLocalizedDateTimeFromTemplateInString", swigMethodTypes3))
      swigDelegate3 = new SwigDelegateStringToStdStringLocalizerAdapter_3(SwigDirectorgetLocalizedDateTimeFromTemplateInString);
    if (SwigDerivedClassHasMethod("getDecimalSeparatorInString", swigMethodTypes4))
      swigDelegate4 = new SwigDelegateStringToStdStringLocalizerAdapter_4(SwigDirectorgetDecimalSeparatorInString);
    if (SwigDerivedClassHasMethod("getGroupingSeparatorInString", swigMethodTypes5))
      swigDelegate5 = new SwigDelegateStringToStdStringLocalizerAdapter_5(SwigDirectorgetGroupingSeparatorInString);
    // All six slots are passed at once, with null for each method that has no override.
    WordBEDotNetPINVOKE.StringToStdStringLocalizerAdapter_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5);
  }

  private bool SwigDerivedClassHasMethod(string methodName, global::System.Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    // GetMethod searches the runtime type with exact parameter types; an override's DeclaringType
    // is the subclass, while an inherited method's is this class, which is not a subclass of
    // itself.
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(StringToStdStringLocalizerAdapter));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Native code calls this through swigDelegate0 with the argument already converted to a managed
  /// string by UTF8Marshaler, and the return value is converted back the same way.
  /// </summary>
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  private string SwigDirectorlocalizeString__SWIG_0([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string lstr) {
    return localizeString(lstr);
  }

  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  private string SwigDirectorlocalizeString__SWIG_1([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string lstr, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string language) {
    return localizeString(lstr, language);
  }

  /// <summary>
  /// Virtual dispatch sends this to the subclass override whose presence made SwigDirectorConnect
  /// create the callback.
  /// </summary>
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  private string SwigDirectorgetCurrentUILanguage() {
    return getCurrentUILanguage();
  }

  /// <summary>
  /// The long dateTime crosses the boundary as it is; only the two strings and the result go
  /// through UTF8Marshaler.
  /// </summary>
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  private string SwigDirectorgetLocalizedDateTimeFromTemplateInString([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string templateStr, long dateTime, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string localeCode) {
    return getLocalizedDateTimeFromTemplateInString(templateStr, dateTime, localeCode);
  }

  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  private string SwigDirectorgetDecimalSeparatorInString([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string localeCode) {
    return getDecimalSeparatorInString(localeCode);
  }

  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  private string SwigDirectorgetGroupingSeparatorInString([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string localeCode) {
    return getGroupingSeparatorInString(localeCode);
  }

  /// <summary>
  /// Each array must list the exact parameter types of its public method; arrays 0, 4 and 5 are
  /// equal and are told apart only by method name.
  /// </summary>
  private static global::System.Type[] swigMethodTypes0 = new global::System.Type[] { typeof(string) };
  private static global::System.Type[] swigMethodTypes1 = new global::System.Type[] { typeof(string), typeof(string) };
  private static global::System.Type[] swigMethodTypes2 = new global::System.Type[] {  };
  private static global::System.Type[] swigMethodTypes3 = new global::System.Type[] { typeof(string), typeof(long), typeof(string) };
  private static global::System.Type[] swigMethodTypes4 = new global::System.Type[] { typeof(string) };
  private static global::System.Type[] swigMethodTypes5 = new global::System.Type[] { typeof(string) };
  /// <summary>
  /// These delegate types fix the shape native code calls: every string crosses through
  /// UTF8Marshaler in both directions, and dateTime crosses as a long.
  /// </summary>
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  public delegate string SwigDelegateStringToStdStringLocalizerAdapter_0([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string lstr);
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  public delegate string SwigDelegateStringToStdStringLocalizerAdapter_1([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string lstr, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string language);
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  public delegate string SwigDelegateStringToStdStringLocalizerAdapter_2();
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  public delegate string SwigDelegateStringToStdStringLocalizerAdapter_3([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string templateStr, long dateTime, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string localeCode);
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  public delegate string SwigDelegateStringToStdStringLocalizerAdapter_4([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string localeCode);
  [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  public delegate string SwigDelegateStringToStdStringLocalizerAdapter_5([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string localeCode);
}
