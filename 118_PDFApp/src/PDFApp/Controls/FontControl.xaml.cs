/*
 * Forwards the font-size increase and decrease commands to the PageObjectPropertiesViewModel held
 * in DataContext, and tells WPF whether each command can run. When the DataContext is missing or
 * of another type, both commands are disabled and executing them does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MiraLor;
using PDFApp.ViewModels;

namespace PDFApp.Controls
{
  /// <summary>
  /// Interaction logic for FontControl.xaml
  /// </summary>
  public partial class FontControl : UserControl
  {
    public FontControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Evaluates to null whenever DataContext is not a PageObjectPropertiesViewModel, which is why
    /// every handler uses the null-conditional call.
    /// </summary>
    private PageObjectPropertiesViewModel ViewModel => DataContext as PageObjectPropertiesViewModel;

    private void OnFontIncrease(object sender, ExecutedRoutedEventArgs e)
    {
      ViewModel?.IncreaseFontSize();
    }

    private void CanIncreaseFontSize(object sender, CanExecuteRoutedEventArgs e)
    {
      // Setting Handled stops the CanExecute query from routing further up the tree, so this
      // answer is final even when it is false.
      e.CanExecute = ViewModel?.CanIncreaseFontSize() ?? false;
      e.Handled = true;
    }

    private void OnFontDecrease(object sender, ExecutedRoutedEventArgs e)
    {
      ViewModel?.DecreaseFontSize();
    }

    private void CanDecreaseFontSize(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = ViewModel?.CanDecreaseFontSize() ?? false;
      e.Handled = true;
    }

    /// <summary>
    /// Pulls IsChecked back from its binding source, so the toggle shows the bound value rather
    /// than the state its own click produced.
    /// </summary>
    private void RestoreToggleButtonIsCheckedState(object sender, RoutedEventArgs e)
    {
      (sender as ToggleButton).GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
    }
  }
}
