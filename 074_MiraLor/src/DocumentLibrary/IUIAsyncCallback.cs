namespace DocumentLibrary {

using System;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's callback of a long drawing task (a chart or shape preview), as SWIG writes a director class: a
/// derived class's overrides of onStart, onEnd and isDrawingCanceled are connected to the native object, which calls
/// them while it draws.
/// </summary>
public class IUIAsyncCallback : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public IUIAsyncCallback(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(IUIAsyncCallback obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~IUIAsyncCallback() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_IUIAsyncCallback(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public virtual bool onStart() {
    bool ret = CommonDotNetBEPINVOKE.IUIAsyncCallback_onStart(swigCPtr);
    return ret;
  }

  public virtual void onEnd() {
    CommonDotNetBEPINVOKE.IUIAsyncCallback_onEnd(swigCPtr);
  }

  public virtual bool isDrawingCanceled() {
    bool ret = CommonDotNetBEPINVOKE.IUIAsyncCallback_isDrawingCanceled(swigCPtr);
    return ret;
  }

  public IUIAsyncCallback() : this(CommonDotNetBEPINVOKE.new_IUIAsyncCallback(), true) {
    SwigDirectorConnect();
  }

  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("onStart", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateIUIAsyncCallback_0(SwigDirectorMethodonStart);
    if (SwigDerivedClassHasMethod("onEnd", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateIUIAsyncCallback_1(SwigDirectorMethodonEnd);
    if (SwigDerivedClassHasMethod("isDrawingCanceled", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateIUIAsyncCallback_2(SwigDirectorMethodisDrawingCanceled);
    CommonDotNetBEPINVOKE.IUIAsyncCallback_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2);
  }

  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    MethodInfo methodInfo = this.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(IUIAsyncCallback));
    return hasDerivedMethod;
  }

  private bool SwigDirectorMethodonStart() {
    return onStart();
  }

  private void SwigDirectorMethodonEnd() {
    onEnd();
  }

  private bool SwigDirectorMethodisDrawingCanceled() {
    return isDrawingCanceled();
  }

  public delegate bool SwigDelegateIUIAsyncCallback_0();
  public delegate void SwigDelegateIUIAsyncCallback_1();
  public delegate bool SwigDelegateIUIAsyncCallback_2();

  private SwigDelegateIUIAsyncCallback_0 swigDelegate0;
  private SwigDelegateIUIAsyncCallback_1 swigDelegate1;
  private SwigDelegateIUIAsyncCallback_2 swigDelegate2;

  private static Type[] swigMethodTypes0 = new Type[] {  };
  private static Type[] swigMethodTypes1 = new Type[] {  };
  private static Type[] swigMethodTypes2 = new Type[] {  };
}

}
