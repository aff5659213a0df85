/*
 * Base for dialog windows: the constructor applies a shared dialog style when one is found,
 * centres the window on a loaded main window or else on the screen, and keeps it off the taskbar.
 * When the window handle is created, the last stored placement is restored. On closing, the
 * placement is stored again. Both happen only while SaveWindowPosition is true. After the template
 * is applied, the header bar acts as a drag handle, and the resize grippers are hidden unless
 * ResizeMode is CanResizeWithGrip.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using MiraLor.WindowPlacement;

namespace MiraLor
{
    public class DialogWindowBase : WindowBase
    {
        private Grid resizerGrid;

        public DialogWindowBase()
        {
            this.DefaultStyleKey = typeof(LabelContentControl);
            // If the resource is missing or is not a Style, the style from the default key above
            // stays in effect.
            Style dialogStyle = Application.Current.FindResource("DialogWindowBaseStyle") as Style;
            if (dialogStyle != null)
            {
                this.Style = dialogStyle;
            }

            // The main window must be loaded and must not be this dialog before it can act as
            // owner; otherwise the dialog is centred on the screen.
            if (Application.Current.MainWindow != null && Application.Current.MainWindow != this && Application.Current.MainWindow.IsLoaded)
            {
                this.Owner = Application.Current.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            this.ShowInTaskbar = false;

            this.ChromeWindowStyles = QuareFen.Wpf.Windows.ChromeWindowStyles.No;

            this.Closing += DialogWindowBase_Closing;
        }

        public static readonly DependencyProperty SaveWindowPositionProperty = DependencyProperty.Register(
            nameof(SaveWindowPosition),
            typeof(bool),
            typeof(DialogWindowBase),
            new PropertyMetadata(true));

        public bool SaveWindowPosition
        {
            get { return (bool)GetValue(SaveWindowPositionProperty); }
            set { SetValue(SaveWindowPositionProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AttachWindowMoveEvents();

            //Resizer Grid
            resizerGrid = this.GetRequiredTemplateChild<Grid>("ResizeGrippersGrid");
            if (resizerGrid != null && this.ResizeMode != ResizeMode.CanResizeWithGrip)
            {
                // Queued on the dispatcher, so the collapse runs after the current template pass
                // rather than inline.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    resizerGrid.Visibility = Visibility.Collapsed;
                }));
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Holding either Shift key while the dialog opens skips the restore and keeps the
            // startup location set in the constructor.
            if (SaveWindowPosition && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
            {
                this.RestoreLastPlacement();
            }
        }

        /// <summary>
        /// Has no body, so dialogs add no drag-drop handlers through this base hook.
        /// </summary>
        protected override void AddDragDropHandlers()
        {
        }

        private void DialogWindowBase_Closing(object sender, CancelEventArgs e)
        {
            if (SaveWindowPosition)
            {
                WindowPlacementSetting.StorePlacement(this);
            }
        }

        private void AttachWindowMoveEvents()
        {
            if (HeaderBar != null)
            {
                // Detaches any earlier subscription before registering again with
                // handledEventsToo, so the drag still starts when a child element has already
                // handled the click.
                HeaderBar.MouseLeftButtonDown -= HeaderBar_MouseLeftButtonDown;
                HeaderBar.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(HeaderBar_MouseLeftButtonDown), true);
            }
        }

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void HeaderBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on a button, or on any element inside one, must not start a drag, so the
            // button keeps its normal behaviour.
            ButtonBase bb = e.OriginalSource as ButtonBase ?? (e.OriginalSource as FrameworkElement)?.ParentOfType<ButtonBase>();
            // DragMove is only valid while the left button is down, so the state is checked again
            // before calling it.
            if (Mouse.LeftButton == MouseButtonState.Pressed && bb == null)
            {
                this.DragMove();
            }
        }

    }
}
