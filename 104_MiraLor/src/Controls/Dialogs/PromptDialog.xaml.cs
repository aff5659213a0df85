using QuareFen.Wpf.Dialogs;

namespace MiraLor.Controls.Dialogs
{
  public partial class PromptDialog : QuareFen.Wpf.Dialogs.DialogWindow2
  {
    public PromptDialog()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Message to be shown in the dialog.
    /// </summary>
    public string Message
    {
      get { return xMessage.Text; }
      set { xMessage.Text = value; }
    }

    /// <summary>
    /// Shows if the checkbox is checked.
    /// </summary>
    public bool DontAskAgain
    {
      // IsChecked is a nullable bool; an indeterminate (null) state counts as unchecked.
      get { return xDontAskAgain.IsChecked == true; }
      set { xDontAskAgain.IsChecked = value; }
    }

    private void OnButtonOK(object sender, System.Windows.RoutedEventArgs e)
    {
      // The button sets the value that ShowDialog returns: true here, false on cancel.
      DialogResult = true;
      Close();
    }

    private void OnButtonCancel(object sender, System.Windows.RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }
  }
}
