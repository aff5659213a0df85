/*
 * Code-behind for a list of choice options; when the list box selection changes, the newly
 * selected item is scrolled into view, and a cleared selection scrolls nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PDFEditorApp.Controls
{
  public partial class ChoiceItemsControl : UserControl
  {
    public ChoiceItemsControl()
    {
      InitializeComponent();
    }

    private void ListBoxOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var control = sender as ListBox;
      object currSelectedItem = control.SelectedItem;
      if (currSelectedItem != null)
      {
        control.ScrollIntoView(currSelectedItem);
      }
    }
  }
}
