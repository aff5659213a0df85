/*
 * Lets bound properties drive a Window, and reports the window's closing back as commands.
 * PerformClose, PerformActivate and DialogResult act on TargetWindow in their change callbacks, so
 * TargetWindow must be set before they change. Assigning TargetWindow records the window in a
 * static map from window to behavior and hooks the static Closing and Closed handlers. Those
 * handlers use the map to find the behavior and read the Closing and Closed commands set on it. On
 * Closing, the Closing command runs if it can execute; otherwise CancelClosing runs and the close
 * is cancelled. On Closed, the map entry is dropped and then the Closed command runs.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Interactivity;
using System.Windows.Input;
using System.Collections.Generic;
using System;

namespace GalreRex.Mail.Wpf.Behaviors
{
    public class WindowControlBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The callback fires only when the value changes, so the value must return to false before
        /// a second true can close again.
        /// </summary>
        public static readonly DependencyProperty PerformCloseProperty =
            DependencyProperty.Register("PerformClose", typeof(bool), typeof(WindowControlBehavior),
                new FrameworkPropertyMetadata(false, OnPerformCloseChanged));

        public bool PerformClose
        {
            get => (bool) GetValue(PerformCloseProperty);
            set => SetValue(PerformCloseProperty, value);
        }

        /// <summary>
        /// A non-null value is copied to the window's DialogResult, which closes a window shown
        /// with ShowDialog. Because the default is false, a first assignment of false fires no
        /// callback.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(WindowControlBehavior),
                new FrameworkPropertyMetadata(false, OnDialogResultChanged));

        public bool DialogResult
        {
            get => (bool) GetValue(DialogResultProperty);
            set => SetValue(DialogResultProperty, value);
        }

        public static readonly DependencyProperty PerformActivateProperty =
            DependencyProperty.Register("PerformActivate", typeof(bool), typeof(WindowControlBehavior),
                new FrameworkPropertyMetadata(false, OnPerformActivateChanged));

        public bool PerformActivate
        {
            get => (bool) GetValue(PerformActivateProperty);
            set => SetValue(PerformActivateProperty, value);
        }

        public static readonly DependencyProperty TargetWindowProperty =
            DependencyProperty.Register("TargetWindow", typeof(System.Windows.Window), typeof(WindowControlBehavior),
                new FrameworkPropertyMetadata(null, OnTargetWindowChanged));

        public Window TargetWindow
        {
            get => (Window) GetValue(TargetWindowProperty);
            set => SetValue(TargetWindowProperty, value);
        }

        protected static void OnPerformCloseChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var wcb = obj as WindowControlBehavior;
            // Only a change to true acts; a change to false is ignored.
            if (e.NewValue is bool && (bool) e.NewValue == true)
            {
                if (wcb != null && wcb.TargetWindow != null)
                {
                    wcb.TargetWindow.Close();
                }
            }
        }

        protected static void OnDialogResultChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var wcb = obj as WindowControlBehavior;
            // A null bool? boxes to null and fails the is-bool test, so null is never passed to
            // the window.
            if (e.NewValue is bool)
            {
                if (((bool?)e.NewValue) != null)
                {
                    if (wcb != null && wcb.TargetWindow != null)
                    {
                        wcb.TargetWindow.DialogResult = ((bool?)e.NewValue);
                    }
                }
            }
        }

        protected static void OnPerformActivateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var wcb = obj as WindowControlBehavior;
            // As with PerformClose, only a change to true activates the window.
            if (e.NewValue is bool && (bool) e.NewValue == true)
            {
                if (wcb != null && wcb.TargetWindow != null)
                {
                    wcb.TargetWindow.Activate();
                }
            }
        }

        /// <summary>
        /// Shared by all instances. It holds each window until the window closes or is replaced as
        /// a TargetWindow, and the event handlers below index it directly.
        /// </summary>
        private static Dictionary<Window, WindowControlBehavior> windowBehaviorsAssociations = new Dictionary<Window, WindowControlBehavior>();

        /// <summary>
        /// Hooks Closing and Closed once when a Window is assigned. The hooks and the map entry of
        /// the previous window are removed.
        /// </summary>
        protected static void OnTargetWindowChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Window)
            {
                var wnd = e.NewValue as Window;
                // If the window is already mapped, the behavior mapped first keeps it; a later
                // behavior targeting the same window is not recorded.
                if (!windowBehaviorsAssociations.ContainsKey(wnd))
                {
                    windowBehaviorsAssociations.Add(wnd, obj as WindowControlBehavior);
                }
                // Removing before adding leaves exactly one subscription, even when the same
                // handlers were already hooked by an earlier assignment or by the Closed and
                // Closing callbacks.
                wnd.Closing -= Window_Closing;
                wnd.Closing += Window_Closing;
                wnd.Closed -= Window_Closed;
                wnd.Closed += Window_Closed;
            }

            // Unmaps and unhooks the window being replaced. The callback only fires on a change,
            // so the old window here always differs from the new one.
            if (e.OldValue is Window)
            {
                var wnd = e.OldValue as Window;
                if (windowBehaviorsAssociations.ContainsKey(wnd))
                {
                    windowBehaviorsAssociations.Remove(wnd);
                }
                wnd.Closing -= Window_Closing;
                wnd.Closed -= Window_Closed;
            }
        }

        /// <summary>
        /// Command run after the window has closed. It is read from the behavior instance found
        /// through the map.
        /// </summary>
        public static readonly DependencyProperty ClosedProperty =
            DependencyProperty.RegisterAttached("Closed", typeof(ICommand), typeof(WindowControlBehavior),
                new UIPropertyMetadata(ClosedChanged));

        public static ICommand GetClosed(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClosedProperty);
        }

        public static void SetClosed(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClosedProperty, value);
        }


        /// <summary>
        /// Has an effect only when TargetWindow is already set. A null command unhooks Closed; a
        /// non-null one hooks it exactly once.
        /// </summary>
        private static void ClosedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WindowControlBehavior wcb = obj as WindowControlBehavior;

            if (wcb?.TargetWindow != null)
            {
                if (e.NewValue != null)
                {
                    wcb.TargetWindow.Closed -= Window_Closed;
                    wcb.TargetWindow.Closed += Window_Closed;
                }
                else
                {
                    wcb.TargetWindow.Closed -= Window_Closed;
                }
            }
        }

        /// <summary>
        /// Command asked whether the window may close. If it cannot execute, the close is
        /// cancelled.
        /// </summary>
        public static readonly DependencyProperty ClosingProperty =
            DependencyProperty.RegisterAttached("Closing", typeof(ICommand), typeof(WindowControlBehavior),
                new UIPropertyMetadata(ClosingChanged));

        public static ICommand GetClosing(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClosingProperty);
        }

        public static void SetClosing(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClosingProperty, value);
        }

        /// <summary>
        /// Same pattern as ClosedChanged, applied to the Closing event.
        /// </summary>
        private static void ClosingChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            WindowControlBehavior wcb = target as WindowControlBehavior;

            if (wcb?.TargetWindow != null)
            {
                if (e.NewValue != null)
                {
                    wcb.TargetWindow.Closing -= Window_Closing;
                    wcb.TargetWindow.Closing += Window_Closing;
                }
                else
                {
                    wcb.TargetWindow.Closing -= Window_Closing;
                }

            }
        }

        /// <summary>
        /// Read from the Window itself, not from the behavior, and run just before a close is
        /// cancelled.
        /// </summary>
        public static readonly DependencyProperty CancelClosingProperty =
            DependencyProperty.RegisterAttached("CancelClosing", typeof(ICommand), typeof(WindowControlBehavior));

        public static ICommand GetCancelClosing(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CancelClosingProperty);
        }

        public static void SetCancelClosing(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CancelClosingProperty, value);
        }

        private static void Window_Closed(object sender, EventArgs e)
        {
            // The window must be in the map; the dictionary indexer throws for a window that is
            // not.
            ICommand close = WindowControlBehavior.GetClosed(windowBehaviorsAssociations[sender as Window]);
            // A closed window cannot be shown again, so its entry is dropped here.
            windowBehaviorsAssociations.Remove(sender as Window);
            if (close != null)
            {
                close.Execute(null);
            }
        }

        private static void Window_Closing(object sender, CancelEventArgs e)
        {
            // With no Closing command the close goes ahead untouched. A command whose CanExecute
            // returns false runs CancelClosing and keeps the window open.
            ICommand close = WindowControlBehavior.GetClosing(windowBehaviorsAssociations[sender as Window]);

            if (close != null)
            {
                if (close.CanExecute(null))
                {
                    close.Execute(null);
                }
                else
                {
                    ICommand cancelClosing = WindowControlBehavior.GetCancelClosing(sender as Window);

                    if (cancelClosing != null)
                    {
                        cancelClosing.Execute(null);
                    }

                    // Cancelling keeps the window open, so Closed is not raised for this attempt.
                    e.Cancel = true;
                }
            }
        }
    }
}
