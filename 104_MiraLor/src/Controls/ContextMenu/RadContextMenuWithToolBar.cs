/*
 * A Telerik context menu that holds an extra toolbar element and, each time it opens, records
 * whether its top edge landed above the mouse pointer. On open it converts the menu's screen
 * origin and the Windows Forms cursor position into device-independent units and compares their Y
 * values. It stores the result in a read-only dependency property before the base open handling
 * runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using System.Windows.Automation.Peers;
using SwPoint = System.Windows.Point;
using System.Drawing;

namespace MiraLor.Controls.ContextMenu
{
    public class RadContextMenuWithToolBar : RadContextMenu
    {
        #region Fields

        public static readonly DependencyProperty ToolBarProperty = DependencyProperty.Register (
            nameof (ToolBar),
            typeof (UIElement),
            typeof (RadContextMenuWithToolBar),
            new PropertyMetadata ((PropertyChangedCallback)null));

        public static readonly DependencyPropertyKey IsVerticalyAdjustedPropertyKey = DependencyProperty.RegisterReadOnly (
            nameof (IsVerticalyAdjusted),
            typeof (bool),
            typeof (RadContextMenuWithToolBar),
            new PropertyMetadata (false));

        public static readonly DependencyProperty IsVerticalyAdjustedProperty = IsVerticalyAdjustedPropertyKey.DependencyProperty;

        #endregion

        #region Properties

        public bool IsVerticalyAdjusted
        {
            get { return (bool)GetValue (IsVerticalyAdjustedProperty); }
            // Writes go through the key, so only this class and subclasses can change the value.
            protected set { SetValue (IsVerticalyAdjustedPropertyKey, value); }
        }

        public UIElement ToolBar
        {
            get { return (UIElement)GetValue (ToolBarProperty); }
            set { SetValue (ToolBarProperty, value); }
        }

        #endregion

        #region Overrides

        protected override void OnOpened (Telerik.Windows.RadRoutedEventArgs e)
        {
            var mousePosition = System.Windows.Forms.Control.MousePosition;
            var location = this.PointToScreen (new SwPoint (0, 0));
            var fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            var dpiAwareContextMenuLocation = fromDevice.Transform(location);
            var dpiAwareMousePosition = fromDevice.Transform(new SwPoint (mousePosition.X, mousePosition.Y));
            // Example: menu origin Y 300 and pointer Y 320 give true, meaning the menu opened
            // above the pointer.
            IsVerticalyAdjusted = dpiAwareContextMenuLocation.Y < dpiAwareMousePosition.Y;
            // The flag is set first, so code reached through the base call sees the new value.
            base.OnOpened (e);
        }

        #endregion
    }
}
