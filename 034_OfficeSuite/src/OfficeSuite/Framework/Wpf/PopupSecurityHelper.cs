/*
 * Positions popup windows natively and finds the device transform of a visual, using reflection
 * into non-public WPF members. SetPopupPos turns its boolean switches into SetWindowPos flags.
 * GetTransformToDevice finds the visual's HwndSource through PresentationSource.CriticalFromVisual
 * and returns the device transform of its composition target, falling back to identity.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using QuareFen.Wpf.Windows.FrameworkFork;

namespace OfficeSuite.Framework.Wpf
{
    public class PopupSecurityHelper
    {
        internal PopupSecurityHelper()
        {
        }


        [System.Security.SecurityCritical]
        [System.Security.SecuritySafeCritical]
        public void SetPopupPos(IntPtr handle, bool position, int x, int y, bool size, int width, int height)
        {
            // The window is never activated and its z-order is never changed. NOMOVE makes
            // SetWindowPos ignore x and y, and NOSIZE makes it ignore width and height.
            SWP flags = SWP.NOACTIVATE
                                    | SWP.NOZORDER;

            if (!position) { flags |= SWP.NOMOVE; }
            if (!size) { flags |= SWP.NOSIZE; };

            NativeMethods.SetWindowPos(handle, IntPtr.Zero, x, y, width, height, flags);
        }


        [System.Security.SecurityCritical]
        [System.Security.SecuritySafeCritical]
        public static Matrix GetTransformToDevice(Visual targetVisual)
        {
            HwndSource hwndSource = null;

            if (targetVisual != null)
            {
                hwndSource = GetPresentationSource(targetVisual) as HwndSource;
            }

            if (hwndSource != null)
            {

                var compositionTarget = hwndSource.CompositionTarget;
                // The disposed state is read through a reflected property held by PointUtil. This
                // lets the transform be skipped once the target is disposed.
                var isdisposed = compositionTarget != null && (bool)PointUtil.compositionTargetIsDisposedPropertyInfo.GetValue(compositionTarget);
                if (compositionTarget != null && !(isdisposed))
                {
                    return compositionTarget.TransformToDevice;
                }
            }

            // Identity is returned when there is no visual, no HwndSource, or the composition
            // target is null or disposed. In those cases the transform is a 1:1 mapping.
            return Matrix.Identity;
        }

        [System.Security.SecurityCritical]
        public static PresentationSource GetPresentationSource(Visual visual)
        {
            if (visual == null)
            {
                return null;
            }
            else
            {
                var result = (PresentationSource)criticalFromVisualMethodInfo.Invoke(null, new Visual[] { visual });
                return result;
            }
        }
        /// <summary>
        /// The non-public method is looked up once, when the type is initialized, and reused for
        /// every call.
        /// </summary>
        private static MethodInfo criticalFromVisualMethodInfo = typeof(PresentationSource).GetMethod("CriticalFromVisual", BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(DependencyObject) }, null);
        internal const int SWP_NOSIZE = 1;
        internal const int SWP_NOMOVE = 2;
        internal const int SWP_NOZORDER = 4;
        internal const int SWP_NOACTIVATE = 16;
    }


}
