/*
 * Lets bindings drive a window: setting PerformClose or PerformActivate to true closes or
 * activates TargetWindow, and a non-null DialogResult is copied onto it. Setting TargetWindow maps
 * that window to this behavior in a static dictionary and hooks its Closing and Closed events. The
 * static handlers look up the behavior by sender and read the Closing and Closed commands attached
 * to it. Closing runs its command if it can execute; otherwise it runs the CancelClosing command
 * attached to the window itself and cancels the close. Closed drops the window from the
 * dictionary, then runs its command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    public class WindowControlBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        ///     If true, will close the window attached to this behavior.
        /// </summary>
        public bool PerformClose
        {
            get { return (bool)this.GetValue(PerformCloseProperty); }
            set { this.SetValue(PerformCloseProperty, value); }
        }

        /// <summary>
        /// The callback fires only when the value actually changes, so PerformClose must go back to
        /// false before a later true can close a window again.
        /// </summary>
        public static readonly DependencyProperty PerformCloseProperty = DependencyProperty.Register(
            "PerformClose",
            typeof(bool),
            typeof(WindowControlBehavior),
            new FrameworkPropertyMetadata(false,
                (obj, e) => OnPerformCloseChanged(obj, e)));

        public bool DialogResult
        {
            get { return (bool)this.GetValue(DialogResultProperty); }
            set { this.SetValue(DialogResultProperty, value); }
        }

        /// <summary>
        /// Registered as bool? with default false; only non-null bool values reach
        /// TargetWindow.DialogResult.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register(
            "DialogResult",
            typeof(bool?),
            typeof(WindowControlBehavior),
            new FrameworkPropertyMetadata(false,
                (obj, e) => OnDialogResultChanged(obj, e)));

        public bool PerformActivate
        {
            get { return (bool)this.GetValue(PerformActivateProperty); }
            set { this.SetValue(PerformActivateProperty, value); }
        }

        public static readonly DependencyProperty PerformActivateProperty = DependencyProperty.Register(
            "PerformActivate",
            typeof(bool),
            typeof(WindowControlBehavior),
            new FrameworkPropertyMetadata(false,
                (obj, e) => OnPerformActivateChanged(obj, e)));

        public Window TargetWindow
        {
            get { return (Window)this.GetValue(TargetWindowProperty); }
            set { this.SetValue(TargetWindowProperty, value); }
        }

        public static readonly DependencyProperty TargetWindowProperty = DependencyProperty.Register(
            "TargetWindow",
            typeof(Window),
            typeof(WindowControlBehavior),
            new FrameworkPropertyMetadata(null,
                (obj, e) => OnTargetWindowChanged(obj, e)));

        protected static void OnPerformCloseChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WindowControlBehavior behavior = obj as WindowControlBehavior;

            // Only a change to true acts; a change to false, or a missing TargetWindow, does
            // nothing.
            if (e.NewValue is bool && (bool)e.NewValue != false && behavior != null && behavior.TargetWindow != null)
            {
                behavior.TargetWindow.Close();
            }
        }

        protected static void OnDialogResultChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WindowControlBehavior behavior = obj as WindowControlBehavior;

            // A null new value fails the bool test, so clearing the property leaves the window's
            // DialogResult as it was.
            if (e.NewValue is bool)
            {
                if ((bool?)e.NewValue != null && behavior != null && behavior.TargetWindow != null)
                {
                    // WPF accepts DialogResult only on a window opened with ShowDialog.
                    behavior.TargetWindow.DialogResult = (bool?)e.NewValue;
                }
            }
        }

        protected static void OnPerformActivateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WindowControlBehavior behavior = obj as WindowControlBehavior;
            // Same rule as PerformClose: only a change to true, with a TargetWindow present,
            // activates it.
            if (e.NewValue is bool && (bool)e.NewValue && behavior != null && behavior.TargetWindow != null)
            {
                behavior.TargetWindow.Activate();
            }
        }

        protected static void OnTargetWindowChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The new value is null when the target is cleared; only the old-window cleanup below
            // then runs.
            Window window = e.NewValue as Window;

            if (window != null)
            {
                // The first behavior to target a window keeps the entry; a later behavior that
                // targets the same window is not recorded, so the handlers read the first
                // behavior's commands.
                if (!windowBehaviorsAssociations.ContainsKey(window))
                {
                    windowBehaviorsAssociations.Add(window, obj as WindowControlBehavior);
                }

                // Subscribes on every new window. A handler already attached is removed first, so
                // each handler is attached once and runs its command once.
                window.Closing -= Window_Closing;
                window.Closing += Window_Closing;
                window.Closed -= Window_Closed;
                window.Closed += Window_Closed;
            }

            // Removes the old window's entry and unhooks both handlers, so a window that is no
            // longer targeted runs none of these commands.
            if (e.OldValue is Window)
            {
                window = e.OldValue as Window;

                if (windowBehaviorsAssociations.ContainsKey(window))
                {
                    windowBehaviorsAssociations.Remove(window);
                }

                window.Closing -= Window_Closing;
                window.Closed -= Window_Closed;
            }
        }

        /// <summary>
        /// Static and shared by every behavior. A window stays in it until its target is cleared
        /// or the window closes, which keeps that window referenced until then.
        /// </summary>
        private static Dictionary<Window, WindowControlBehavior> windowBehaviorsAssociations = new Dictionary<Window, WindowControlBehavior>();

        #region On Closed
        /// <summary>
        /// The Closed handler reads this value from the behavior stored in the dictionary, so it is
        /// seen only when set on the behavior object.
        /// </summary>
        public static readonly DependencyProperty ClosedProperty =
          DependencyProperty.RegisterAttached("Closed", typeof(ICommand), typeof(WindowControlBehavior), new UIPropertyMetadata(ClosedChanged));

        public static ICommand GetClosed(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClosedProperty);
        }

        public static void SetClosed(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClosedProperty, value);
        }

        /// <summary>
        /// Covers a command assigned after TargetWindow. Removing before adding keeps a single
        /// subscription, and a null command unhooks Closed only, leaving Closing attached.
        /// </summary>
        private static void ClosedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WindowControlBehavior behavior = obj as WindowControlBehavior;

            if (behavior?.TargetWindow != null)
            {
                if (e.NewValue != null)
                {
                    behavior.TargetWindow.Closed -= Window_Closed;
                    behavior.TargetWindow.Closed += Window_Closed;
                }
                else
                {
                    behavior.TargetWindow.Closed -= Window_Closed;
                }
            }
        }

        private static void Window_Closed(object sender, EventArgs e)
        {
            // The command is read before the entry is removed, because the lookup needs the entry.
            // Removing it releases the static reference to the closed window.
            ICommand command = GetClosed(windowBehaviorsAssociations[sender as Window]);
            windowBehaviorsAssociations.Remove(sender as Window);
            if (command != null)
            {
                command.Execute(null);
            }
        }
        #endregion

        #region On Closing
        /// <summary>
        /// The Closing command's CanExecute decides whether the window may close.
        /// </summary>
        public static readonly DependencyProperty ClosingProperty =
          DependencyProperty.RegisterAttached("Closing", typeof(ICommand), typeof(WindowControlBehavior), new UIPropertyMetadata(ClosingChanged));

        public static ICommand GetClosing(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClosingProperty);
        }

        public static void SetClosing(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClosingProperty, value);
        }

        /// <summary>
        /// Mirrors ClosedChanged for the Closing event: a new command re-hooks the handler once,
        /// and null unhooks it.
        /// </summary>
        private static void ClosingChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            WindowControlBehavior behavior = target as WindowControlBehavior;

            if (behavior?.TargetWindow != null)
            {
                if (e.NewValue != null)
                {
                    behavior.TargetWindow.Closing -= Window_Closing;
                    behavior.TargetWindow.Closing += Window_Closing;
                }
                else
                {
                    behavior.TargetWindow.Closing -= Window_Closing;
                }
            }
        }

        #region CancelClosing
        /// <summary>
        /// No change callback; the Closing handler reads this value from the window itself, not
        /// from the behavior.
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
        #endregion

        private static void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ICommand command = GetClosing(windowBehaviorsAssociations[sender as Window]);
            if (command != null)
            {
                // Example: CanExecute returns false, so CancelClosing runs and e.Cancel is set to
                // true, and the window stays open. With no Closing command at all, nothing is
                // cancelled and the close goes ahead.
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
                else
                {
                    ICommand cancelClosingCommand = GetCancelClosing(sender as Window);
                    if (cancelClosingCommand != null)
                    {
                        cancelClosingCommand.Execute(null);
                    }

                   e.Cancel = true;
                }
            }
        }
        #endregion
    }
}
