/*
 * Reaches into Popup's private nested PopupSecurityHelper through reflection. The static
 * constructor finds that nested type and caches its device-transform method, the ClientToScreen
 * overload taking a Visual and a Point, the _window field and the IsChildPopup property; each
 * wrapper instance then forwards calls to the one helper object it was given. Window unwraps
 * _window, which holds the HwndSource inside a SecurityCriticalDataClass, and IsWindowAlive and
 * Handle are built on top of it.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;

namespace GalreRex.Framework.Wpf.Controls.Popups.Wrappers
{
    #region -https://source.dot.net/#PresentationFramework/System/Windows/Controls/Primitives/Popup.cs-

    /// <summary>
    /// Class with security critical methods
    /// </summary>
    internal class PopupSecurityHelperWrapper
    {
        private static readonly MethodInfo getTransformToDeviceMethodInfo;
        private static readonly MethodInfo getClientToScreenMethodInfo;
        private static readonly FieldInfo windowFieldInfo;
        private static readonly PropertyInfo isChildPopupPropertyInfo;

        static PopupSecurityHelperWrapper()
        {
            getTransformToDeviceMethodInfo = typeof(Popup).GetTypeInfo()
                .GetDeclaredNestedType("PopupSecurityHelper")
                .GetMethod("GetTransformToDevice", BindingFlags.NonPublic | BindingFlags.Instance);

            // Passing the parameter types selects the (Visual, Point) overload; a lookup by name
            // alone would throw AmbiguousMatchException if several overloads exist.
            getClientToScreenMethodInfo = typeof(Popup).GetTypeInfo()
                .GetDeclaredNestedType("PopupSecurityHelper")
                .GetMethod("ClientToScreen", System.Reflection.BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new[] { typeof(Visual), typeof(Point) }, null);

            windowFieldInfo = typeof(Popup).GetTypeInfo()
                .GetDeclaredNestedType("PopupSecurityHelper")
                .GetField("_window", System.Reflection.BindingFlags.NonPublic | BindingFlags.Instance);

            isChildPopupPropertyInfo = typeof(Popup).GetTypeInfo()
                .GetDeclaredNestedType("PopupSecurityHelper").GetProperty("IsChildPopup",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        }

        private readonly object instance;

        public PopupSecurityHelperWrapper(object instance)
        {
            this.instance = instance;
        }

        public Matrix GetTransformToDeviceMethodInfo()
        {
            return (Matrix)getTransformToDeviceMethodInfo.Invoke(instance, null);
        }

        public Point ClientToScreen(Visual rootVisual, Point clientPoint)
        {
            // Arguments are boxed into an object array and the result unboxed; exceptions from the
            // target arrive wrapped in TargetInvocationException.
            return (Point)getClientToScreenMethodInfo.Invoke(instance, new object[] { rootVisual, clientPoint });
        }

        public HwndSource Window
        {
            get
            {
                HwndSource hwndSource = null;
                object securityCriticalDataClassInstance = windowFieldInfo.GetValue(instance);

                // When the helper has no window yet the field is null and Window returns null.
                if (securityCriticalDataClassInstance != null)
                {
                    hwndSource = new HwndSourceSecurityCriticalDataClassWrapper(securityCriticalDataClassInstance)?.Value;
                }

                return hwndSource;
            }
        }

        [System.Security.SecurityCritical]
        [System.Security.SecuritySafeCritical]
        public bool IsWindowAlive()
        {
            // Window?.IsDisposed is a nullable bool, so this is true only when a window exists and
            // is not disposed; no window gives null, which is not equal to false.
            return Window?.IsDisposed == false;
        }

        public bool IsChildPopup => (bool)isChildPopupPropertyInfo.GetValue(instance);
        /// <summary>
        /// Zero when there is no window.
        /// </summary>
        public IntPtr Handle => Window?.Handle ?? IntPtr.Zero;
    }

    #endregion -https://source.dot.net/#PresentationFramework/System/Windows/Controls/Primitives/Popup.cs-
}
