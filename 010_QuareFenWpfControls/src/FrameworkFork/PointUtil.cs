using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace QuareFen.Wpf.Windows.FrameworkFork
{
    /// <summary>
    /// Conversions between the window manager's rectangles and WPF's, and the transforms the
    /// popups' placement works with.
    /// </summary>
    public static class PointUtil
    {
        /// <summary>
        /// CompositionTarget.IsDisposed, which WPF does not make public.
        /// </summary>
        public static readonly PropertyInfo compositionTargetIsDisposedPropertyInfo =
            typeof(CompositionTarget).GetProperty("IsDisposed", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The pixel rectangle that covers the rectangle: its left and top rounded down, its right
        /// and bottom rounded up.
        /// </summary>
        public static RECT FromRect(Rect rect)
        {
            if (rect.IsEmpty)
            {
                return new RECT(0, 0, 0, 0);
            }

            return new RECT((int)Math.Floor(rect.Left), (int)Math.Floor(rect.Top), (int)Math.Ceiling(rect.Right), (int)Math.Ceiling(rect.Bottom));
        }

        public static Rect ToRect(RECT rect)
        {
            return new Rect(rect.Left, rect.Top, Math.Max(0, rect.Right - rect.Left), Math.Max(0, rect.Bottom - rect.Top));
        }

        /// <summary>
        /// The visual's own transform followed by its offset in its parent: what maps its
        /// coordinates into its parent's.
        /// </summary>
        public static Matrix GetVisualTransform(Visual visual)
        {
            Matrix matrix = Matrix.Identity;
            if (visual == null)
            {
                return matrix;
            }

            Transform transform = VisualTreeHelper.GetTransform(visual);
            if (transform != null)
            {
                matrix = transform.Value;
            }

            Vector offset = VisualTreeHelper.GetOffset(visual);
            matrix.Translate(offset.X, offset.Y);
            return matrix;
        }
    }
}
