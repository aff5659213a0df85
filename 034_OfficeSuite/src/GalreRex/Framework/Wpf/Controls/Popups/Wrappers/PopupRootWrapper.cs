/*
 * Gives typed access to WPF's internal PopupRoot object through reflection: the static constructor
 * resolves the type by name in Popup's assembly and caches its non-public AnimationOffset and
 * Child properties, and each wrapper reads or writes them on the one object it wraps. An implicit
 * conversion lets a wrapper be passed where a FrameworkElement is expected.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GalreRex.Framework.Wpf.Controls.Popups.Wrappers
{
    #region -https://source.dot.net/#PresentationFramework/System/Windows/Controls/Primitives/Popup.cs-

    internal class PopupRootWrapper
    {
        private readonly object instance;
        private static readonly System.Reflection.PropertyInfo animationOffsetPropertyInfo;
        private static readonly System.Reflection.PropertyInfo childPropertyInfo;
        /// <summary>
        /// Set once by the static constructor and readable by other code in the assembly.
        /// </summary>
        internal static Type PopupRootType;

        public PopupRootWrapper(object instance)
        {
            this.instance = instance;
        }

        public Vector AnimationOffset => (Vector)animationOffsetPropertyInfo.GetValue(instance);
        public UIElement Child
        {
            get => (UIElement)childPropertyInfo.GetValue(instance);
            // Writes straight into the wrapped popup root through reflection.
            set => childPropertyInfo.SetValue(instance, value);
        }

        static PopupRootWrapper()
        {
            PopupRootType = typeof(Popup).Assembly.GetType("System.Windows.Controls.Primitives.PopupRoot");
            animationOffsetPropertyInfo = PopupRootType.GetProperty("AnimationOffset", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            childPropertyInfo = PopupRootType.GetProperty("Child", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        }

        public static implicit operator FrameworkElement(PopupRootWrapper popupRootWrapper)
        {
            // Yields null if the wrapped object is not a FrameworkElement.
            return popupRootWrapper.instance as FrameworkElement;
        }
    }

    #endregion -https://source.dot.net/#PresentationFramework/System/Windows/Controls/Primitives/Popup.cs-
}
