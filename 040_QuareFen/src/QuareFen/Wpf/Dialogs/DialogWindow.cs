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

        protected virtual void OnButtonClicked(object messageBoxResult)
        {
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
}
