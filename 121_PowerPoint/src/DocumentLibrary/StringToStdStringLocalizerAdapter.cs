/*
 * Wraps a native adapter object that offers the localizer operations with .NET strings: translate
 * a string with or without a language, read the current UI language, format a date-time from a
 * template, and get decimal and grouping separators for a locale code. Each public method passes
 * this object's handle and the strings to PowerPointMidPINVOKE, then rethrows any exception the
 * native call left pending. When an object is built with the parameterless constructor, reflection
 * finds which of the six virtual methods a subclass overrides. Delegates for those methods are
 * handed to the native object, with their strings marshalled as UTF-8 by UTF8Marshaler. The static
 * setLocalizer passes an adapter's pointer, or zero for null, to the native side.
 */
using System;

namespace DocumentLibrary {
  public class StringToStdStringLocalizerAdapter : IDisposable {
    /// <summary>
    /// Native address paired with this wrapper; HandleRef keeps the wrapper reachable during each
    /// native call, and the handle becomes zero after disposal.
    /// </summary>
    private global::System.Runtime.InteropServices.HandleRef swigCPtr;
    /// <summary>
    /// Decides whether Dispose deletes the native object; it is true for objects this class creates
    /// and whatever the caller passed for wrapped pointers.
    /// </summary>
    protected bool swigCMemOwn;
    /// <summary>
    /// Delegates for overridden methods, kept in fields so they stay alive while native code holds
    /// them; each is null when the matching method is not overridden, and all are null for a plain
    /// adapter.
    /// </summary>
    StringToStdStringLocalizerAdapter.SwigDelegateStringToStdStringLocalizerAdapter_0 swigDelegate0;
    StringToStdStringLocalizerAdapter.SwigDelegateStringToStdStringLocalizerAdapter_1 swigDelegate1;
    StringToStdStringLocalizerAdapter.SwigDelegateStringToStdStringLocalizerAdapter_2 swigDelegate2;
    StringToStdStringLocalizerAdapter.SwigDelegateStringToStdStringLocalizerAdapter_3 swigDelegate3;
    StringToStdStringLocalizerAdapter.SwigDelegateStringToStdStringLocalizerAdapter_4 swigDelegate4;
    StringToStdStringLocalizerAdapter.SwigDelegateStringToStdStringLocalizerAdapter_5 swigDelegate5;

    /// <summary>
    /// Wraps an existing pointer without connecting overrides, so a subclass built this way gets
    /// none of its methods called back from native code.
    /// </summary>
    public StringToStdStringLocalizerAdapter(global::System.IntPtr cPtr, bool cMemoryOwn)
    {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
    }

    /// <summary>
    /// Null becomes a zero handle, which is what setLocalizer passes on when given null.
    /// </summary>
    public static global::System.Runtime.InteropServices.HandleRef getCPtr(StringToStdStringLocalizerAdapter obj) {
      return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Safety net for callers that never dispose; it goes through Dispose, so the native object is
    /// deleted only once either way.
    /// </summary>
    ~StringToStdStringLocalizerAdapter()
    {
      Dispose();
    }

    /// <summary>
    /// The lock keeps two calls, such as an explicit Dispose and another thread, from both passing
    /// the handle check and deleting twice.
    /// </summary>
    public virtual void Dispose() {
      lock(this) {
        if(swigCPtr.Handle != global::System.IntPtr.Zero) {
          if (swigCMemOwn) {
            // The flag is cleared before the delete, so no later call can reach the delete again
            // even if the handle were still set.
            swigCMemOwn = false;
            PowerPointMidPINVOKE.delete_StringToStdStringLocalizerAdapter(swigCPtr);
          }
          // Zeroing the handle makes any later call skip the whole block, whether or not the
          // object was owned.
          swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
        }
        // Runs even when the handle was already zero, so a disposed object never reaches its
        // finalizer.
        global::System.GC.SuppressFinalize(this);
      }
    }

    /// <summary>
    /// Static and takes a wrapper, so the native side receives only a pointer; passing null sends a
    /// zero pointer through getCPtr.
    /// </summary>
    public static void setLocalizer(StringToStdStringLocalizerAdapter localizer) {
      PowerPointMidPINVOKE.StringToStdStringLocalizerAdapter_setLocalizer(StringToStdStringLocalizerAdapter.getCPtr(localizer));
    }

    public virtual string localizeString(string lstr) {
      // Strings cross as plain .NET strings, with no String wrapper to dispose afterwards.
      string ret = PowerPointMidPINVOKE.StringToStdStringLocalizerAdapter_localizeString__SWIG_0(swigCPtr, lstr);
      // The native side records errors as a pending exception; checking after each call turns that
      // into a managed throw and discards the result.
      if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Overload with an explicit language; reflection tells it apart from the one-argument form by
    /// its two string parameters.
    /// </summary>
    public virtual string localizeString(string lstr, string language) {
      string ret = PowerPointMidPINVOKE.StringToStdStringLocalizerAdapter_localizeString__SWIG_1(swigCPtr, lstr, language);
      if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Like getCurrentUILanguageIdentifier in ILocalizer, this call makes no pending-exception
    /// check.
    /// </summary>
    public virtual string getCurrentUILanguage() {
      string ret = PowerPointMidPINVOKE.StringToStdStringLocalizerAdapter_getCurrentUILanguage(swigCPtr);
      return ret;
    }

    /// <summary>
    /// dateTime is passed as a 64-bit long with the template and locale code.
    /// </summary>
    public virtual string getLocalizedDateTimeFromTemplateInString(string templateStr, long dateTime, string localeCode) {
      string ret = PowerPointMidPINVOKE.StringToStdStringLocalizerAdapter_getLocalizedDateTimeFromTemplateInString(swigCPtr, templateStr, dateTime, localeCode);
      if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Takes a locale code and returns the separator as a string, so a separator longer than one
    /// character still fits.
    /// </summary>
    public virtual string getDecimalSeparatorInString(string localeCode) {
      string ret = PowerPointMidPINVOKE.StringToStdStringLocalizerAdapter_getDecimalSeparatorInString(swigCPtr, localeCode);
      if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Same pattern as getDecimalSeparatorInString, with its own native entry point.
    /// </summary>
    public virtual string getGroupingSeparatorInString(string localeCode) {
      string ret = PowerPointMidPINVOKE.StringToStdStringLocalizerAdapter_getGroupingSeparatorInString(swigCPtr, localeCode);
      if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Creates a native object owned by this wrapper, then registers any overrides with it; a
    /// subclass must use this constructor for its methods to be called from native code.
    /// </summary>
    public StringToStdStringLocalizerAdapter() : this(PowerPointMidPINVOKE.new_StringToStdStringLocalizerAdapter(), true) {
      SwigDirectorConnect();
    }

  /// <summary>
  /// Example: a subclass that overrides only getDecimalSeparatorInString(string) gets swigDelegate4
  /// set, and the other five delegates are passed as null. The connect call runs once, after every
  /// check, whatever the results.
  /// </summary>
  private void SwigDirectorConnect() {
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
      // Hands the native object all six delegates at once, null or not, together with this
      // object's handle.
      PowerPointMidPINVOKE.StringToStdStringLocalizerAdapter_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5);
  }

    /// <summary>
    /// Searches public and non-public instance methods of the runtime type for the exact parameter
    /// list, then asks whether the declaring type is a strict subclass.
    /// </summary>
    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      global::System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName,
      global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      // On a plain adapter every match is declared by this class itself, and IsSubclassOf is false
      // for a type compared with itself, so no delegates are set.
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(StringToStdStringLocalizerAdapter));
      return hasDerivedMethod;
    }

    /// <summary>
    /// Native entry for localizeString(string): UTF8Marshaler converts the incoming UTF-8 text and
    /// the returned string, and the call is virtual, so it reaches the subclass override.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    private string SwigDirectorlocalizeString__SWIG_0([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string lstr) {
      return localizeString(lstr);
    }

    /// <summary>
    /// Two-argument form; both strings are converted from UTF-8 before the override runs.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    private string SwigDirectorlocalizeString__SWIG_1([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string lstr, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string language) {
      return localizeString(lstr, language);
    }

    /// <summary>
    /// Takes no arguments; only the returned string is marshalled back as UTF-8.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    private string SwigDirectorgetCurrentUILanguage() {
      return getCurrentUILanguage();
    }

    /// <summary>
    /// The long passes through unchanged, while both strings are converted.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    private string SwigDirectorgetLocalizedDateTimeFromTemplateInString([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string templateStr, long dateTime, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string localeCode) {
      return getLocalizedDateTimeFromTemplateInString(templateStr, dateTime, localeCode);
    }

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    private string SwigDirectorgetDecimalSeparatorInString([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string localeCode) {
      return getDecimalSeparatorInString(localeCode);
    }

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    private string SwigDirectorgetGroupingSeparatorInString([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string localeCode) {
      return getGroupingSeparatorInString(localeCode);
    }

    /// <summary>
    /// Parameter lists used to find overrides, in the same order as the delegates; they use
    /// System.String throughout, unlike the aliased String in ILocalizer.
    /// </summary>
    private static Type[] swigMethodTypes0 = new Type[]{typeof(string)};
    private static Type[] swigMethodTypes1 = new Type[]{typeof(string), typeof(string)};
    private static Type[] swigMethodTypes2 = new Type[]{};
    private static Type[] swigMethodTypes3 = new Type[]{typeof(string), typeof(long), typeof(string)};
    private static Type[] swigMethodTypes4 = new Type[]{typeof(string)};
    private static Type[] swigMethodTypes5 = new Type[]{typeof(string)};
    /// <summary>
    /// Callback signatures; the marshalling attributes match those on the director methods, so text
    /// crosses as UTF-8 in both directions.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    public delegate string SwigDelegateStringToStdStringLocalizerAdapter_0([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string lstr);
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    public delegate string SwigDelegateStringToStdStringLocalizerAdapter_1([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string lstr, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string language);
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    public delegate string SwigDelegateStringToStdStringLocalizerAdapter_2();
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    public delegate string SwigDelegateStringToStdStringLocalizerAdapter_3([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string templateStr, long dateTime, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string localeCode);
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    public delegate string SwigDelegateStringToStdStringLocalizerAdapter_4([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string localeCode);
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
    public delegate string SwigDelegateStringToStdStringLocalizerAdapter_5([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string localeCode);
  } 
}
