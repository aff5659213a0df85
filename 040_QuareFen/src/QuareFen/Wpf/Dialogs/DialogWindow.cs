using System;
using System.ComponentModel;
using System.Windows;

namespace QuareFen.Wpf.Dialogs
{
    /// <summary>
    /// The suite's dialog window: a button of its content raises ButtonClicked with the result it stands for
    /// (DialogWindowButtonClickedEventArgs), which reaches OnButtonClicked; by default the dialog then closes.
    /// </summary>
    public class DialogWindow : Window
    {
        public static readonly RoutedEvent ButtonClickedEvent = EventManager.RegisterRoutedEvent(
            "ButtonClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DialogWindow));

        public DialogWindow()
        {
            AddHandler(ButtonClickedEvent, new RoutedEventHandler(OnButtonClickedEvent));
        }

        /// <summary>
        /// Runs once the window is going to close (no Closing handler cancelled it).
        /// </summary>
        protected virtual void OnBeforeClosing()
        {
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                OnBeforeClosing();
            }
        }

        /// <summary>The result that the clicked button carried; MessageBoxResult.None until one is clicked.</summary>
        public object Result { get; protected set; } = MessageBoxResult.None;

        /// <summary>What the dialog hands its caller once it has closed (ShowDialogAction reads it).</summary>
        public virtual object GetResult()
        {
            return Result;
        }

        protected virtual void OnButtonClicked(object messageBoxResult)
        {
            Result = messageBoxResult;
            Close();
        }

        private void OnButtonClickedEvent(object sender, RoutedEventArgs e)
        {
            if (e is DialogWindowButtonClickedEventArgs args)
            {
                e.Handled = true;
                OnButtonClicked(args.MessageBoxResult);
            }
        }
    }

    /// <summary>
    /// The dialog window of the newer dialogs' style.
    /// </summary>
    public class DialogWindow2 : DialogWindow
    {
    }

    public static class DialogWindowExtensions
    {
        /// <summary>
        /// Makes owner the owner of the window where WPF allows it (an owner other than the window, already shown);
        /// false where there is none or it cannot own the window, which then opens unowned.
        /// </summary>
        public static bool TrySetOwner(this Window window, Window owner)
        {
            if (owner == null || ReferenceEquals(owner, window))
            {
                return false;
            }

            try
            {
                window.Owner = owner;
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
