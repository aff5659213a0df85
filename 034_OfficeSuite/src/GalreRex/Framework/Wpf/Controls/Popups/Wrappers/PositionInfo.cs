/*
 * Proxies Popup's private nested PositionInfo class by reflection, reading and writing its public
 * X, Y, ChildSize and MouseRect fields on one underlying object. A wrapper either adopts an
 * existing object or creates a fresh one with the parameterless constructor, and Instance hands
 * that raw object back.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GalreRex.Framework.Wpf.Controls.Popups.Wrappers
{
    #region -https://source.dot.net/#PresentationFramework/System/Windows/Controls/Primitives/Popup.cs-

    internal class PositionInfo
    {
        private readonly object instance;
        /// <summary>
        /// Static initializers run in textual order, so this type lookup must stay above the field
        /// lookups that use it.
        /// </summary>
        private static readonly Type positionInfoType = typeof(Popup).GetTypeInfo().GetDeclaredNestedType("PositionInfo");
        private static readonly FieldInfo xFieldInfo = positionInfoType.GetField("X", BindingFlags.Instance | BindingFlags.Public);
        private static readonly FieldInfo yFieldInfo = positionInfoType.GetField("Y", BindingFlags.Instance | BindingFlags.Public);
        private static readonly FieldInfo childSizeFieldInfo = positionInfoType.GetField("ChildSize", BindingFlags.Instance | BindingFlags.Public);
        private static readonly FieldInfo mouseRectFieldInfo = positionInfoType.GetField("MouseRect", BindingFlags.Instance | BindingFlags.Public);


        public PositionInfo(object instance)
        {
            this.instance = instance;
        }
        public PositionInfo()
        {
            this.instance = Activator.CreateInstance(positionInfoType);
        }

        /// <summary>
        /// Each access goes to the underlying field, so writes are seen by anyone else holding
        /// Instance; values are boxed and unboxed on every call.
        /// </summary>
        public int X
        {
            get => (int)xFieldInfo.GetValue(instance);
            set => xFieldInfo.SetValue(instance, value);
        }

        public int Y
        {
            get => (int)yFieldInfo.GetValue(instance);
            set => yFieldInfo.SetValue(instance, value);
        }

        public Size ChildSize
        {
            get => (Size)childSizeFieldInfo.GetValue(instance);
            set => childSizeFieldInfo.SetValue(instance, value);
        }

        public Rect MouseRect
        {
            get => (Rect)mouseRectFieldInfo.GetValue(instance);
            set => mouseRectFieldInfo.SetValue(instance, value);
        }

        public object Instance => instance;
    }

    #endregion -https://source.dot.net/#PresentationFramework/System/Windows/Controls/Primitives/Popup.cs-
}
