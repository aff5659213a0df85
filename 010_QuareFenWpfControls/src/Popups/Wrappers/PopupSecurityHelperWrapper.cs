/*
 * Reflection-based access to Popup's nested PopupSecurityHelper type. Its transform and
 * client-to-screen methods, its _window field and its IsChildPopup property are resolved once in
 * the static constructor. Each wrapper invokes them on the helper object it was given. Window
 * yields null when the field does not hold an HwndSource. Handle and IsWindowAlive build on that,
 * returning zero or false when no window exists.
 */
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Popups.Wrappers;

internal class PopupSecurityHelperWrapper
{
    private static readonly MethodInfo getTransformToDeviceMethodInfo;
    private static readonly MethodInfo getClientToScreenMethodInfo;
    private static readonly FieldInfo windowFieldInfo;
    private static readonly PropertyInfo isChildPopupPropertyInfo;

    private readonly object instance;

    static PopupSecurityHelperWrapper()
    {
        getTransformToDeviceMethodInfo = typeof (Popup).GetTypeInfo().GetDeclaredNestedType("PopupSecurityHelper")!.GetMethod("GetTransformToDevice", BindingFlags.Instance | BindingFlags.NonPublic)!;
        // Passing the exact parameter types selects the ClientToScreen overload that takes a
        // Visual and a Point.
        getClientToScreenMethodInfo = typeof (Popup).GetTypeInfo().GetDeclaredNestedType("PopupSecurityHelper")!.GetMethod("ClientToScreen", BindingFlags.Instance | BindingFlags.NonPublic, null, [typeof (Visual), typeof (Point)], null)!;
        windowFieldInfo = typeof (Popup).GetTypeInfo().GetDeclaredNestedType("PopupSecurityHelper")!.GetField("_window", BindingFlags.Instance | BindingFlags.NonPublic)!;
        isChildPopupPropertyInfo = typeof (Popup).GetTypeInfo().GetDeclaredNestedType("PopupSecurityHelper")!.GetProperty("IsChildPopup", BindingFlags.Instance | BindingFlags.NonPublic)!;
    }

    public PopupSecurityHelperWrapper(object instance)
    {
        this.instance = instance;
    }

    public HwndSource Window => windowFieldInfo.GetValue(instance) as HwndSource;

    public bool IsChildPopup => (bool)isChildPopupPropertyInfo.GetValue(instance)!;

    /// <summary>
    /// Falls back to a zero handle when no HwndSource is present.
    /// </summary>
    public nint Handle => Window?.Handle ?? System.IntPtr.Zero;

    [SecurityCritical]
    [SecuritySafeCritical]
    public bool IsWindowAlive()
    {
        // True only when a window exists and has not been disposed; a null window compares as
        // null, which is not false.
        return Window?.IsDisposed == false;
    }

    public System.Windows.Media.Matrix GetTransformToDeviceMethodInfo()
    {
        return (System.Windows.Media.Matrix)getTransformToDeviceMethodInfo.Invoke(instance, null)!;
    }

    public Point ClientToScreen(Visual rootVisual, Point clientPoint)
    {
        return (Point)getClientToScreenMethodInfo.Invoke(instance, [rootVisual, clientPoint])!;
    }
}
