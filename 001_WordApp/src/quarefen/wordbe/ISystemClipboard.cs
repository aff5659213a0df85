/*
 * Wraps a native clipboard object in a managed class whose native pointer is released by Dispose
 * or the finalizer, and lets a managed subclass stand in for the native implementation. The public
 * virtual methods forward to native entry points through a pointer held in a HandleRef, and most
 * of them rethrow any exception the native side recorded. The public constructor creates a native
 * instance and then, through SwigDirectorConnect, registers a delegate for each method a subclass
 * overrides, so native calls to those methods reach the managed override. The private SwigDirector
 * methods turn native arguments into non-owning managed wrappers and turn results back into raw
 * pointers or integers.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

/// <summary>
/// Callbacks are connected only for an instance made by the public constructor. An instance built
/// from an existing native pointer through the internal constructor is not connected, so its
/// virtual methods only ever forward to native code.
/// </summary>
public class ISystemClipboard : IDisposable {
  /// <summary>
  /// Native pointer, reset to IntPtr.Zero once disposed. HandleRef keeps this wrapper reachable for
  /// the length of each native call it is passed to.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object on dispose. It is cleared before the
  /// delete so the object is deleted at most once.
  /// </summary>
  protected bool swigCMemOwn;
  /// <summary>
  /// Delegates handed to native code by SwigDirectorConnect. They are stored as fields so they stay
  /// reachable, and are not collected, for as long as this wrapper lives. Each one stays null when
  /// its method is not overridden.
  /// </summary>
  private SwigDelegateISystemClipboard_0 swigDelegate0;
  private SwigDelegateISystemClipboard_1 swigDelegate1;
  private SwigDelegateISystemClipboard_2 swigDelegate2;
  private SwigDelegateISystemClipboard_3 swigDelegate3;
  private SwigDelegateISystemClipboard_4 swigDelegate4;
  private SwigDelegateISystemClipboard_5 swigDelegate5;
  private SwigDelegateISystemClipboard_6 swigDelegate6;
  private SwigDelegateISystemClipboard_7 swigDelegate7;
  private SwigDelegateISystemClipboard_8 swigDelegate8;
  private SwigDelegateISystemClipboard_9 swigDelegate9;
  private SwigDelegateISystemClipboard_10 swigDelegate10;
  private SwigDelegateISystemClipboard_11 swigDelegate11;
  private SwigDelegateISystemClipboard_12 swigDelegate12;
  private SwigDelegateISystemClipboard_13 swigDelegate13;
  private SwigDelegateISystemClipboard_14 swigDelegate14;
  private SwigDelegateISystemClipboard_15 swigDelegate15;
  
  /// <summary>
  /// Wraps an existing pointer without connecting callbacks. cMemoryOwn decides whether Dispose
  /// deletes the native object.
  /// </summary>
  internal ISystemClipboard(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero pointer, so passing null to any native entry point passes a null
  /// native object.
  /// </summary>
  internal static HandleRef getCPtr(ISystemClipboard obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ISystemClipboard() {
    Dispose();
  }

  /// <summary>
  /// Can be called repeatedly. The first call deletes the native object if this wrapper owns it and
  /// zeroes the handle; later calls find the zero handle and only suppress finalization. A wrapper
  /// that does not own its pointer just forgets it.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          WordBEDotNetPINVOKE.delete_ISystemClipboard(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Mirrors the integer that typeAvailable gets from native code: -1 means the type cannot be
  /// supplied, while 0 and 1 mark the two ways it can be.
  /// </summary>
  public enum AvailableType {
    NotAvailable = -1,
    AvaialbleOriginal = 0,
    AvailableConverted = 1
  }

  /// <summary>
  /// Each of these type-name properties calls into native code on every read; no value is cached
  /// here.
  /// </summary>
  public static string PlainTextClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_PlainTextClipboardType_get();
  } 
  }

  public static string RtfClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_RtfClipboardType_get();
  } 
  }

  public static string HtmlClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_HtmlClipboardType_get();
  } 
  }

  public static string DocxClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_DocxClipboardType_get();
  } 
  }

  public static string PngClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_PngClipboardType_get();
  } 
  }

  public static string JpegClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_JpegClipboardType_get();
  } 
  }

  public static string BmpClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_BmpClipboardType_get();
  } 
  }

  public static string GifClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_GifClipboardType_get();
  } 
  }

  public static string TiffClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_TiffClipboardType_get();
  } 
  }

  public static string EmfClipboardType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_EmfClipboardType_get();
  } 
  }

  public static string WordDocoumentIdTypeDeprecated { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_WordDocoumentIdTypeDeprecated_get();
  } 
  }

  public static string WordDocumentOnlyNonTextCharactersFlagDeprecated { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_WordDocumentOnlyNonTextCharactersFlagDeprecated_get();
  } 
  }

  public static string DocumentsClipboardMetadataType { get {
    return WordBEDotNetPINVOKE.ISystemClipboard_DocumentsClipboardMetadataType_get();
  } 
  }

  /// <summary>
  /// Unlike hasType, this always calls the plain native entry point, whether or not a subclass
  /// overrides it.
  /// </summary>
  public virtual bool hasPlainText() {
    return WordBEDotNetPINVOKE.ISystemClipboard_hasPlainText(swigCPtr);
  }

  public virtual bool hasType(string mimeType) {
    // When a subclass overrides hasType, the explicit entry point runs the native base
    // implementation directly. The plain entry point could dispatch back through the registered
    // delegate into the override, so a base call made from the override would call itself again.
    bool ret = (SwigDerivedClassHasMethod("hasType", swigMethodTypes1) ? WordBEDotNetPINVOKE.ISystemClipboard_hasTypeSwigExplicitISystemClipboard(swigCPtr, mimeType) : WordBEDotNetPINVOKE.ISystemClipboard_hasType(swigCPtr, mimeType));
    // Native code may record an exception instead of throwing it across the boundary. It is
    // rethrown here as a managed exception after the result is read.
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual ISystemClipboard.AvailableType typeAvailable(string mimeType) {
    int ret = (SwigDerivedClassHasMethod("typeAvailable", swigMethodTypes2) ? WordBEDotNetPINVOKE.ISystemClipboard_typeAvailableSwigExplicitISystemClipboard(swigCPtr, mimeType) : WordBEDotNetPINVOKE.ISystemClipboard_typeAvailable(swigCPtr, mimeType));
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    // The cast does not check the value, so an integer other than -1, 0 or 1 comes back as an
    // unnamed AvailableType value.
    return (ISystemClipboard.AvailableType)ret;
  }

  public virtual File getFileForType(string type) {
    IntPtr cPtr = WordBEDotNetPINVOKE.ISystemClipboard_getFileForType(swigCPtr, type);
    // The returned File owns its native object, so disposing it deletes that object. A null
    // pointer yields null.
    File ret = (cPtr == IntPtr.Zero) ? null : new File(cPtr, true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// No pending native exception is checked after this call, unlike getStringForType.
  /// </summary>
  public virtual CharSequence getText() {
    IntPtr cPtr = WordBEDotNetPINVOKE.ISystemClipboard_getText(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new CharSequence(cPtr, true);
  }

  public virtual string getStringForType(string type) {
    string ret = WordBEDotNetPINVOKE.ISystemClipboard_getStringForType(swigCPtr, type);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This overload is virtual and is reached from native code through a registered callback. The
  /// two-flag overload further down is not virtual and always goes straight to native code.
  /// </summary>
  public virtual void startNewClipboardItem() {
    WordBEDotNetPINVOKE.ISystemClipboard_startNewClipboardItem__SWIG_0(swigCPtr);
  }

  public virtual void updateItemWithFile(string forType, File file) {
    WordBEDotNetPINVOKE.ISystemClipboard_updateItemWithFile(swigCPtr, forType, File.getCPtr(file));
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void updateItemWithStream(string forType, InputStream stream) {
    WordBEDotNetPINVOKE.ISystemClipboard_updateItemWithStream(swigCPtr, forType, InputStream.getCPtr(stream));
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Makes the same explicit-versus-plain choice as hasType, so a subclass override can call the
  /// base version without re-entering itself.
  /// </summary>
  public virtual void updateItemWithImageStream(string forType, InputStream stream, bool forTextPreview) {
    if (SwigDerivedClassHasMethod("updateItemWithImageStream", swigMethodTypes9))
      WordBEDotNetPINVOKE.ISystemClipboard_updateItemWithImageStreamSwigExplicitISystemClipboard(swigCPtr, forType, InputStream.getCPtr(stream), forTextPreview);
    else
      WordBEDotNetPINVOKE.ISystemClipboard_updateItemWithImageStream(swigCPtr, forType, InputStream.getCPtr(stream), forTextPreview);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void updateItemWithString(string forType, string arg1) {
    WordBEDotNetPINVOKE.ISystemClipboard_updateItemWithString(swigCPtr, forType, arg1);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void updateItemWithText(CharSequence text) {
    WordBEDotNetPINVOKE.ISystemClipboard_updateItemWithText(swigCPtr, CharSequence.getCPtr(text));
  }

  public virtual void finishItem() {
    WordBEDotNetPINVOKE.ISystemClipboard_finishItem(swigCPtr);
  }

  public virtual bool wantItemForType(string mimeType) {
    bool ret = WordBEDotNetPINVOKE.ISystemClipboard_wantItemForType(swigCPtr, mimeType);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Cannot be overridden and has no callback; it passes both flags straight to native code.
  /// </summary>
  public void startNewClipboardItem(bool willContainGraphics, bool willContainLists) {
    WordBEDotNetPINVOKE.ISystemClipboard_startNewClipboardItem__SWIG_1(swigCPtr, willContainGraphics, willContainLists);
  }

  /// <summary>
  /// Although protected, this is still found by SwigDerivedClassHasMethod, which searches
  /// non-public methods too. A subclass can therefore override it to receive the flag from native
  /// code.
  /// </summary>
  protected virtual void itemWillContainGraphics(bool arg0) {
    if (SwigDerivedClassHasMethod("itemWillContainGraphics", swigMethodTypes14))
      WordBEDotNetPINVOKE.ISystemClipboard_itemWillContainGraphicsSwigExplicitISystemClipboard(swigCPtr, arg0);
    else
      WordBEDotNetPINVOKE.ISystemClipboard_itemWillContainGraphics(swigCPtr, arg0);
  }

  protected virtual void itemWillContainLists(bool arg0) {
    if (SwigDerivedClassHasMethod("itemWillContainLists", swigMethodTypes15))
      WordBEDotNetPINVOKE.ISystemClipboard_itemWillContainListsSwigExplicitISystemClipboard(swigCPtr, arg0);
    else
      WordBEDotNetPINVOKE.ISystemClipboard_itemWillContainLists(swigCPtr, arg0);
  }

  /// <summary>
  /// The order matters. The native object must exist before the pending-exception check, and
  /// callbacks are registered last, against a valid pointer. If creation fails, the exception is
  /// thrown before any delegate is registered.
  /// </summary>
  public ISystemClipboard() : this(WordBEDotNetPINVOKE.new_ISystemClipboard(), true) {
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    SwigDirectorConnect();
  }

  /// <summary>
  /// Registers delegates only for overridden methods. For example, a subclass that overrides just
  /// hasType(string) and finishItem() gets swigDelegate1 and swigDelegate12 set, while the other
  /// fourteen are passed as null.
  /// </summary>
  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("hasPlainText", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateISystemClipboard_0(SwigDirectorhasPlainText);
    if (SwigDerivedClassHasMethod("hasType", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateISystemClipboard_1(SwigDirectorhasType);
    if (SwigDerivedClassHasMethod("typeAvailable", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateISystemClipboard_2(SwigDirectortypeAvailable);
    if (SwigDerivedClassHasMethod("getFileForType", swigMethodTypes3))
      swigDelegate3 = new SwigDelegateISystemClipboard_3(SwigDirectorgetFileForType);
    if (SwigDerivedClassHasMethod("getText", swigMethodTypes4))
      swigDelegate4 = new SwigDelegateISystemClipboard_4(SwigDirectorgetText);
    if (SwigDerivedClassHasMethod("getStringForType", swigMethodTypes5))
      swigDelegate5 = new SwigDelegateISystemClipboard_5(SwigDirectorgetStringForType);
    if (SwigDerivedClassHasMethod("startNewClipboardItem", swigMethodTypes6))
      swigDelegate6 = new SwigDelegateISystemClipboard_6(SwigDirectorstartNewClipboardItem__SWIG_0);
    if (SwigDerivedClassHasMethod("updateItemWithFile", swigMethodTypes7))
      swigDelegate7 = new SwigDelegateISystemClipboard_7(SwigDirectorupdateItemWithFile);
    if (SwigDerivedClassHasMethod("updateItemWithStream", swigMethodTypes8))
      swigDelegate8 = new SwigDelegateISystemClipboard_8(SwigDirectorupdateItemWithStream);
    if (SwigDerivedClassHasMethod("updateItemWithImageStream", swigMethodTypes9))
      swigDelegate9 = new SwigDelegateISystemClipboard_9(SwigDirectorupdateItemWithImageStream);
    if (SwigDerivedClassHasMethod("updateItemWithString", swigMethodTypes10))
      swigDelegate10 = new SwigDelegateISystemClipboard_10(SwigDirectorupdateItemWithString);
    if (SwigDerivedClassHasMethod("updateItemWithText", swigMethodTypes11))
      swigDelegate11 = new SwigDelegateISystemClipboard_11(SwigDirectorupdateItemWithText);
    if (SwigDerivedClassHasMethod("finishItem", swigMethodTypes12))
      swigDelegate12 = new SwigDelegateISystemClipboard_12(SwigDirectorfinishItem);
    if (SwigDerivedClassHasMethod("wantItemForType", swigMethodTypes13))
      swigDelegate13 = new SwigDelegateISystemClipboard_13(SwigDirectorwantItemForType);
    if (SwigDerivedClassHasMethod("itemWillContainGraphics", swigMethodTypes14))
      swigDelegate14 = new SwigDelegateISystemClipboard_14(SwigDirectoritemWillContainGraphics);
    if (SwigDerivedClassHasMethod("itemWillContainLists", swigMethodTypes15))
      swigDelegate15 = new SwigDelegateISystemClipboard_15(SwigDirectoritemWillContainLists);
    // All sixteen slots are passed in a fixed order that matches the delegate numbering, whether
    // null or not.
    WordBEDotNetPINVOKE.ISystemClipboard_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15);
  }

  /// <summary>
  /// Reports whether the runtime type declares its own version of the method. For a plain
  /// ISystemClipboard the found method is declared by ISystemClipboard itself, and a type is not a
  /// subclass of itself, so the result is false. For a class MyClipboard that overrides
  /// hasType(string), the declaring type is MyClipboard and the result is true.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    // The exact parameter types pick one overload. startNewClipboardItem with an empty type list
    // matches only the no-argument overload, not the one taking two bools.
    System.Reflection.MethodInfo methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ISystemClipboard));
    return hasDerivedMethod;
  }

  /// <summary>
  /// The callbacks below run when native code invokes a connected method. Each calls the virtual
  /// method, so the subclass override handles the call.
  /// </summary>
  private bool SwigDirectorhasPlainText() {
    return hasPlainText();
  }

  private bool SwigDirectorhasType([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string mimeType) {
    return hasType(mimeType);
  }

  private int SwigDirectortypeAvailable([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string mimeType) {
    return (int)typeAvailable(mimeType);
  }

  /// <summary>
  /// Returns the raw pointer of the override's result, or zero when the override returns null; the
  /// managed wrapper is not kept.
  /// </summary>
  private IntPtr SwigDirectorgetFileForType([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string type) {
    return File.getCPtr(getFileForType(type)).Handle;
  }

  private IntPtr SwigDirectorgetText() {
    return CharSequence.getCPtr(getText()).Handle;
  }

  /// <summary>
  /// Strings crossing in either direction use the UTF-8 custom marshaler named in the attributes.
  /// </summary>
  [return: global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  private string SwigDirectorgetStringForType([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string type) {
    return getStringForType(type);
  }

  private void SwigDirectorstartNewClipboardItem__SWIG_0() {
    startNewClipboardItem();
  }

  /// <summary>
  /// Native arguments are wrapped without ownership, so disposing these wrappers in managed code
  /// does not delete the native object. Zero pointers arrive as null.
  /// </summary>
  private void SwigDirectorupdateItemWithFile([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string forType, IntPtr file) {
    updateItemWithFile(forType, (file == IntPtr.Zero) ? null : new File(file, false));
  }

  private void SwigDirectorupdateItemWithStream([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string forType, IntPtr stream) {
    updateItemWithStream(forType, (stream == IntPtr.Zero) ? null : new InputStream(stream, false));
  }

  private void SwigDirectorupdateItemWithImageStream([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string forType, IntPtr stream, bool forTextPreview) {
    updateItemWithImageStream(forType, (stream == IntPtr.Zero) ? null : new InputStream(stream, false), forTextPreview);
  }

  private void SwigDirectorupdateItemWithString([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string forType, [global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string arg1) {
    updateItemWithString(forType, arg1);
  }

  /// <summary>
  /// Uses the same non-owning wrapping as the file and stream callbacks.
  /// </summary>
  private void SwigDirectorupdateItemWithText(IntPtr text) {
    updateItemWithText((text == IntPtr.Zero) ? null : new CharSequence(text, false));
  }

  private void SwigDirectorfinishItem() {
    finishItem();
  }

  private bool SwigDirectorwantItemForType([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string mimeType) {
    return wantItemForType(mimeType);
  }

  private void SwigDirectoritemWillContainGraphics(bool arg0) {
    itemWillContainGraphics(arg0);
  }

  private void SwigDirectoritemWillContainLists(bool arg0) {
    itemWillContainLists(arg0);
  }

  /// <summary>
  /// Callback signatures passed to native code. Their numbering matches the swigDelegate fields and
  /// the swigMethodTypes arrays, and their UTF-8 marshaling attributes must stay in step with the
  /// SwigDirector methods they are bound to.
  /// </summary>
  public delegate bool SwigDelegateISystemClipboard_0();
  public delegate bool SwigDelegateISystemClipboard_1([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string mimeType);
  public delegate int SwigDelegateISystemClipboard_2([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string mimeType);
  public delegate IntPtr SwigDelegateISystemClipboard_3([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string type);
  public delegate IntPtr SwigDelegateISystemClipboard_4();
  [return: global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")]
  public delegate string SwigDelegateISystemClipboard_5([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string type);
  public delegate void SwigDelegateISystemClipboard_6();
  public delegate void SwigDelegateISystemClipboard_7([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string forType, IntPtr file);
  public delegate void SwigDelegateISystemClipboard_8([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string forType, IntPtr stream);
  public delegate void SwigDelegateISystemClipboard_9([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string forType, IntPtr stream, bool forTextPreview);
  public delegate void SwigDelegateISystemClipboard_10([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string forType, [global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string arg1);
  public delegate void SwigDelegateISystemClipboard_11(IntPtr text);
  public delegate void SwigDelegateISystemClipboard_12();
  public delegate bool SwigDelegateISystemClipboard_13([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="UTF8Marshaler, OfficeSuite")] string mimeType);
  public delegate void SwigDelegateISystemClipboard_14(bool arg0);
  public delegate void SwigDelegateISystemClipboard_15(bool arg0);

  /// <summary>
  /// Parameter lists that reflection uses to find each overridable method; index n belongs to
  /// swigDelegate n. If a method's signature changes but its array does not, reflection will no
  /// longer find that method.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[]{  };
  private static Type[] swigMethodTypes1 = new Type[]{ typeof(string) };
  private static Type[] swigMethodTypes2 = new Type[]{ typeof(string) };
  private static Type[] swigMethodTypes3 = new Type[]{ typeof(string) };
  private static Type[] swigMethodTypes4 = new Type[]{  };
  private static Type[] swigMethodTypes5 = new Type[]{ typeof(string) };
  private static Type[] swigMethodTypes6 = new Type[]{  };
  private static Type[] swigMethodTypes7 = new Type[]{ typeof(string), typeof(File) };
  private static Type[] swigMethodTypes8 = new Type[]{ typeof(string), typeof(InputStream) };
  private static Type[] swigMethodTypes9 = new Type[]{ typeof(string), typeof(InputStream), typeof(bool) };
  private static Type[] swigMethodTypes10 = new Type[]{ typeof(string), typeof(string) };
  private static Type[] swigMethodTypes11 = new Type[]{ typeof(CharSequence) };
  private static Type[] swigMethodTypes12 = new Type[]{  };
  private static Type[] swigMethodTypes13 = new Type[]{ typeof(string) };
  private static Type[] swigMethodTypes14 = new Type[]{ typeof(bool) };
  private static Type[] swigMethodTypes15 = new Type[]{ typeof(bool) };
}

}
