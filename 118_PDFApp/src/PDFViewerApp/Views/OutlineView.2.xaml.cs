/*
 * Shows a PDF outline as a tree and turns activation of an entry into action events. Setting
 * Outline rebuilds root item view models from the outline's top-level entries and rebinds the
 * tree. A left mouse release or Enter on an item expands its action into an ActionSequence over
 * the outline's document, raising ExecuteAction once per action. Touch handlers time each press
 * and focus the touched item after a hold longer than 0.7 seconds.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PDF;
using PDFCommon.ViewModels;
using QuareFen.Wpf.Controls;

namespace PDFViewerApp.Views
{
  public partial class OutlineView : UserControl
  {
    public event EventHandler<ActionEventArgs> ExecuteAction;

    private DateTime touchDownTime;
    private ObservableCollection<OutlineItemViewModel> rootItems;

    public OutlineView()
    {
      InitializeComponent();
    }

    public Outline Outline
    {
      get { return (Outline)GetValue(OutlineProperty); }
      set { SetValue(OutlineProperty, value); }
    }

    public static readonly DependencyProperty OutlineProperty =
      DependencyProperty.Register("Outline", typeof(Outline), typeof(OutlineView), new PropertyMetadata(null, OnOutlineChanged));

    /// <summary>
    /// rootItems is reset first, so a null outline leaves the tree with a null items source.
    /// </summary>
    private static void OnOutlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var that = d as OutlineView;
      that.rootItems = null;

      var outline = e.NewValue as Outline;
      if (outline != null)
      {
        that.rootItems = new ObservableCollection<OutlineItemViewModel>();
        foreach (var item in outline)
        {
          var rootItem = new OutlineItemViewModel(null, item, x =>
          {
          });
          that.rootItems.Add(rootItem);
        }
      }

      that.treeView.ItemsSource = that.rootItems;
    }

    /// <summary>
    /// Acts only when the handling item is also the original source, so Enter on a nested item is
    /// not run again by its ancestor items.
    /// </summary>
    private void ExecuteActionsOnEnter(object sender, System.Windows.Input.KeyEventArgs e)
    {
      var originalItem = e.OriginalSource as TreeViewItem;
      if (sender as TreeViewItem == originalItem && e.Key == System.Windows.Input.Key.Return)
      {
        e.Handled = true;
        ExecuteBookmarkActions(originalItem);
      }

      // Keeps the Handled set for Enter; arrow keys are also marked handled here.
      e.Handled = e.Handled || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down;
    }

    /// <summary>
    /// Raises ExecuteAction once per action in index order; a sequence of three actions gives three
    /// events for indices 0, 1 and 2. Nothing happens without an item action or a subscriber.
    /// </summary>
    private void ExecuteBookmarkActions(TreeViewItem clickedItem)
    {
      var clickedViewModel = clickedItem?.DataContext as OutlineItemViewModel;

      if (clickedViewModel.Item.Action != null && ExecuteAction != null)
      {
        var sequence = new ActionSequence(Outline.Document, clickedViewModel.Item.Action);
        for (int i = 0; i < sequence.Count(); i++)
        {
          var action = sequence.GetAction(i);
        
          ExecuteAction(this, new ActionEventArgs(action));
        }
      }
    }

    private void TreeViewItem_PreviewTouchDown(object sender, TouchEventArgs e)
    {
      touchDownTime = DateTime.Now;
    }

    /// <summary>
    /// A press lifted after 0.9 seconds exceeds 0.7 and focuses the item; one lifted after 0.5
    /// seconds does nothing.
    /// </summary>
    private void TreeViewItem_PreviewTouchUp(object sender, TouchEventArgs e)
    {
      var timePassed = (DateTime.Now - touchDownTime).TotalSeconds;

      if (timePassed > 0.7)
      {
        FocusTreeItemOnRightButtonUp(sender, e.OriginalSource);
      }
    }

    /// <summary>
    /// Focuses only when the TreeViewItem found above the touched element is the handling item. A
    /// source that is not a FrameworkElement gives null, so nothing is focused.
    /// </summary>
    private void FocusTreeItemOnRightButtonUp(object sender, object originalSource)
    {
      var sendItem = sender as TreeViewItem;

      var src = originalSource as FrameworkElement;
      var foundItem = originalSource is FrameworkElement
        ? src.ParentOfType<TreeViewItem>()
        : null;

      if (sendItem == foundItem)
      {
        foundItem?.Focus();
      }
    }

    private void TreeViewItem_MouseUp(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Left)
      {
        var clickedItem = TryGetClickedItem(e);
        ExecuteBookmarkActions(clickedItem);
      }
    }

    /// <summary>
    /// Walks up the visual tree to the first TreeViewItem, returning null when none is found or the
    /// source is not a DependencyObject.
    /// </summary>
    private TreeViewItem TryGetClickedItem(InputEventArgs e)
    {
      var src = e.OriginalSource as DependencyObject;

      while (src != null && !(src is TreeViewItem))
        src = VisualTreeHelper.GetParent(src);

      return src as TreeViewItem;
    }
  }
}
