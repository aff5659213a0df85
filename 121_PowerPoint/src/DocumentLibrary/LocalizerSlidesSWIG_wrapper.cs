/*
 * Wraps a native localizer object behind a handle so managed code can translate strings, read the
 * UI language identifier, format a date-time from a template, and get decimal and grouping
 * separators for a locale. Each public method passes this object's handle and the handles of its
 * String arguments to PowerPointMidPINVOKE. It wraps the returned pointer in a new String that
 * owns it, and rethrows any exception the native call left pending. An object built with the
 * parameterless constructor is also wired the other way: reflection finds which of the six virtual
 * methods a subclass overrides, and delegates for just those are handed to the native object. The
 * static _localizer property reads and replaces one shared native instance.
 */
using System;

namespace DocumentLibrary {
  using String = quarefen.wordbe.String;
  public class ILocalizer : IDisposable {
    /// <summary>
    /// Native address paired with this wrapper, handed to every native call and to other wrappers
    /// through getCPtr; it is reset to zero once the object is disposed.
    /// </summary>
    private global::System.Runtime.InteropServices.HandleRef swigCPtr;
    /// <summary>
    /// True only when this wrapper must delete the native object; wrappers borrowed from _localizer
    /// set it false, so disposing them leaves the shared object alone.
    /// </summary>
    protected bool swigCMemOwn;
    /// <summary>
    /// Callback delegates for overridden methods, kept in fields so the garbage collector does not
    /// collect them while native code may still call them; each stays null when the subclass does
    /// not override that method.
    /// </summary>
    ILocalizer.SwigDelegateILocalizer_0 swigDelegate0;
    ILocalizer.SwigDelegateILocalizer_1 swigDelegate1;
    ILocalizer.SwigDelegateILocalizer_2 swigDelegate2;
    ILocalizer.SwigDelegateILocalizer_3 swigDelegate3;
    ILocalizer.SwigDelegateILocalizer_4 swigDelegate4;
    ILocalizer.SwigDelegateILocalizer_5 swigDelegate5;

    /// <summary>
    /// Wraps an existing pointer without connecting any overrides; cMemoryOwn decides whether
    /// Dispose deletes the native object.
    /// </summary>
    public ILocalizer(global::System.IntPtr cPtr, bool cMemoryOwn)
    {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
    }

    /// <summary>
    /// A null wrapper maps to a zero handle, so callers can pass null straight into a native call.
    /// </summary>
    public static global::System.Runtime.InteropServices.HandleRef getCPtr(ILocalizer obj) {
      return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Runs Dispose when the caller never did, so an owned native object is still deleted.
    /// </summary>
    ~ILocalizer()
    {
      Dispose();
    }

    /// <summary>
    /// Deletes at most once: the ownership flag is cleared before the delete and the handle is
    /// zeroed, so a second call, or the finalizer after an explicit call, finds a zero handle and
    /// does nothing.
    /// </summary>
    public virtual void Dispose() {
      lock(this) {
        if(swigCPtr.Handle != global::System.IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            PowerPointMidPINVOKE.delete_ILocalizer(swigCPtr);
          }
          swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
        }
        global::System.GC.SuppressFinalize(this);
      }
    }

    public virtual String localize(String lstr) {
  // The result is wrapped with ownership true, so disposing it deletes the native string this call
  // returned.
  String ret = new String(PowerPointMidPINVOKE.ILocalizer_localize__SWIG_0(swigCPtr, String.getCPtr(lstr)), true);
  // A native error is stored as a pending exception instead of crossing the boundary; it is
  // rethrown here once the call has returned, and the result is dropped.
  if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  return ret;
    }

    public virtual String localize(String lstr, String language) {
  String ret = new String(PowerPointMidPINVOKE.ILocalizer_localize__SWIG_1(swigCPtr, String.getCPtr(lstr), String.getCPtr(language)), true);
  if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  return ret;
    }

    public virtual String getCurrentUILanguageIdentifier() {
  // Unlike the other calls, this one makes no pending-exception check.
  String ret = new String(PowerPointMidPINVOKE.ILocalizer_getCurrentUILanguageIdentifier(swigCPtr), true);
  return ret;
    }

  /// <summary>
  /// Takes plain .NET strings, which go to the native call directly instead of as String handles.
  /// </summary>
  public virtual String getLocalizedDateTimeFromTemplate(string templateStr, long dateTime, string localeCode) {
    String ret = new String(PowerPointMidPINVOKE.ILocalizer_getLocalizedDateTimeFromTemplate(swigCPtr, templateStr, dateTime, localeCode), true);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual String getDecimalSeparator(String locale) {
  String ret = new String(PowerPointMidPINVOKE.ILocalizer_getDecimalSeparator(swigCPtr, String.getCPtr(locale)), true);
  if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  return ret;
}

public virtual String getGroupingSeparator(String locale) {
  String ret = new String(PowerPointMidPINVOKE.ILocalizer_getGroupingSeparator(swigCPtr, String.getCPtr(locale)), true);
  if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static ILocalizer _localizer {
    get {
      global::System.IntPtr cPtr = PowerPointMidPINVOKE.ILocalizer__localizer_get();
      // A zero pointer gives null; otherwise the wrapper borrows the shared object with ownership
      // false, so disposing it never deletes that object.
      return (cPtr == global::System.IntPtr.Zero) ? null : new ILocalizer(cPtr, false);
    } 
    set {
      // Assigning null passes a zero handle through getCPtr.
      PowerPointMidPINVOKE.ILocalizer__localizer_set(ILocalizer.getCPtr(value));
    } 
  }

    /// <summary>
    /// Creates and owns a new native object, then connects overrides; only objects built through
    /// this constructor receive native callbacks.
    /// </summary>
    public ILocalizer() : this(PowerPointMidPINVOKE.new_ILocalizer(), true) {
      SwigDirectorConnect();
    }

  /// <summary>
  /// Each lookup matches a name and the exact parameter types, so the two localize overloads are
  /// told apart. For example, a subclass that overrides only localize(String) sets swigDelegate0,
  /// and the other five go to director_connect as null.
  /// </summary>
  private void SwigDirectorConnect() {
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
      PowerPointMidPINVOKE.ILocalizer_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5);
  }

    /// <summary>
    /// Finds the most derived method with these exact parameters and reports whether a subclass
    /// declares it; on a plain ILocalizer the declaring type is ILocalizer itself, and IsSubclassOf
    /// returns false.
    /// </summary>
    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      global::System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName,
      global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ILocalizer));
      return hasDerivedMethod;
    }

    /// <summary>
    /// Called from native code: the incoming pointer is wrapped with ownership false so the wrapper
    /// never deletes it, the virtual override runs, and the raw pointer of its result is returned.
    /// </summary>
    private IntPtr SwigDirectorlocalize__SWIG_0(IntPtr lstr) {
  String ret = localize(new String(lstr, false));
  return String.getCPtr(ret).Handle;
    }

    private IntPtr SwigDirectorlocalize__SWIG_1(IntPtr lstr, IntPtr language) {
  String ret = localize(new String(lstr, false), new String(language, false));
  return String.getCPtr(ret).Handle;
    }

    private IntPtr SwigDirectorgetCurrentUILanguageIdentifier() {
  String ret = getCurrentUILanguageIdentifier();
  return String.getCPtr(ret).Handle;
    }

  /// <summary>
  /// These strings arrive as UTF-8 and are converted to .NET strings by UTF8Marshaler, matching the
  /// signature of delegate 3.
  /// </summary>
  private IntPtr SwigDirectorgetLocalizedDateTimeFromTemplate([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string templateStr, long dateTime, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string localeCode) {
    String ret = getLocalizedDateTimeFromTemplate(templateStr, dateTime, localeCode);
    return String.getCPtr(ret).Handle;
  }

  private IntPtr SwigDirectorgetDecimalSeparator(IntPtr locale) {
    String ret = getDecimalSeparator(new String(locale, false));
    return String.getCPtr(ret).Handle;
  }

  private IntPtr SwigDirectorgetGroupingSeparator(IntPtr locale) {
    String ret = getGroupingSeparator(new String(locale, false));
    return String.getCPtr(ret).Handle;
  }

  /// <summary>
  /// Callback signatures: most pass String objects as raw pointers, while delegate 3 marshals its
  /// text as UTF-8.
  /// </summary>
  public delegate IntPtr SwigDelegateILocalizer_0(IntPtr lstr);
  public delegate IntPtr SwigDelegateILocalizer_1(IntPtr lstr, IntPtr language);
  public delegate IntPtr SwigDelegateILocalizer_2();
  public delegate IntPtr SwigDelegateILocalizer_3([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string templateStr, long dateTime, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string localeCode);
  public delegate IntPtr SwigDelegateILocalizer_4(IntPtr locale);
  public delegate IntPtr SwigDelegateILocalizer_5(IntPtr locale);

  /// <summary>
  /// Parameter lists used to find each override, in the same order as delegates 0 to 5; String is
  /// the aliased type, while the lowercase string at index 3 is System.String.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[]{typeof(String)};
  private static Type[] swigMethodTypes1 = new Type[]{typeof(String), typeof(String)};
  private static Type[] swigMethodTypes2 = new Type[]{};
  private static Type[] swigMethodTypes3 = new Type[]{typeof(string), typeof(long), typeof(string)};
  private static Type[] swigMethodTypes4 = new Type[]{typeof(String)};
  private static Type[] swigMethodTypes5 = new Type[]{typeof(String)};
  } 
}
