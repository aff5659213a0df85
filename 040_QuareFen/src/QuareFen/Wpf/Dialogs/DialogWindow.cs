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
