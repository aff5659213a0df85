using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using JetBrains.Annotations;
using MiraLor.Utils;

namespace MiraLor.Controls.Collaboration;

[UsedImplicitly]
public partial class CollaborationUsersList : ToolBar
{
  /// <summary>
  /// Read-only outside this class: set only during measure.
  /// </summary>
  public static readonly DependencyProperty OverflowItemsCountProperty =
    DependencyProperty.Register("OverflowItemsCount", typeof(int),
      typeof(CollaborationUsersList), new FrameworkPropertyMetadata(0));

  public static readonly DependencyProperty OverflowItemsProperty =
    DependencyProperty.Register("OverflowItems", typeof(System.Collections.Generic.IEnumerable<object>),
      typeof(CollaborationUsersList), new FrameworkPropertyMetadata());

  public static readonly DependencyProperty HasOverflowUsersProperty =
    DependencyProperty.Register("HasOverflowUsers", typeof(bool), typeof(CollaborationUsersList),
      new FrameworkPropertyMetadata());

  /// <summary>
  /// Initializes the <see cref="CollaborationUsersList"/> class.
  /// </summary>
  static CollaborationUsersList()
  {
    // Registered with handledEventsToo, so mouse-down on any ToolBar reaches the handler even
    // after another handler has marked it handled.
    EventManager.RegisterClassHandler(
      typeof(ToolBar),
      Mouse.MouseDownEvent,
      new MouseButtonEventHandler(OnMouseButtonDown), true);

    PropertyMetadata metadataToolBar =
      IsOverflowOpenProperty.GetMetadata(typeof(ToolBar));

    // Overrides the inherited metadata with a callback of its own. That callback calls the base
    // ToolBar callback first, so the standard overflow behaviour is kept.
    IsOverflowOpenProperty.OverrideMetadata(typeof(CollaborationUsersList),
      new FrameworkPropertyMetadata(
        metadataToolBar.DefaultValue,
        OnIsOverflowOpenChanged));
  }

  public CollaborationUsersList()
  {
    InitializeComponent();
  }

  /// <summary>
  /// Gets the overflow items count.
  /// </summary>
  public int OverflowItemsCount
  {
    get { return (int)this.GetValue(OverflowItemsCountProperty); }
  }

  /// <summary>
  /// Gets the overflow items.
  /// </summary>
  public System.Collections.Generic.IEnumerable<object> OverflowItems
  {
    get { return this.GetValue(OverflowItemsProperty) as System.Collections.Generic.IEnumerable<object>; }
  }

  /// <summary>
  /// Gets a value indicating whether this toolbar has overflow items.
  /// </summary>
  public bool HasOverflowUsers
  {
    get { return (bool)this.GetValue(HasOverflowUsersProperty); }
  }

  /// <summary>
  /// <para>
  /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding
  /// layout pass) call
  /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called
  /// just before a UI element displays in an application. For more information, see Remarks.
  /// </para>
  /// </summary>
  public override void OnApplyTemplate()
  {
    base.OnApplyTemplate();
    var panel = this.FindToolBarPanel();

    if (panel == null)
    {
      return;
    }

    // WPF doesn't provide an event that always runs before the panel's measure,
    // so the measure is refreshed once the panel is loaded.
    panel.Loaded += this.OnToolBarPanelLoaded;
  }

  /// <summary>
  /// Content measurement.
  /// </summary>
  /// <param name="constraint">Constraint size is an "upper limit" that the return value should not exceed.</param>
  /// <returns>
  /// The desired size.
  /// </returns>
  protected override Size MeasureOverride(Size constraint)
  {
    // Reset on every pass so the flag clears when users stop overflowing.
    this.SetValue(HasOverflowUsersProperty, false);
    // A private list read by reflection. It is null if the panel or the member is missing, and
    // then the overflow count is 0.
    var generatedItemsCollection = this.GetGeneratedItemsCollection();

    #region Measure base control

    var measureSize = base.MeasureOverride(constraint);
    #endregion

    #region OverflowItems Logic

    // Items in overflow popup
    var overflowItems =
      generatedItemsCollection?.Where(
        x => GetIsOverflowItem(x) && x.Visibility == Visibility.Visible)
        .Select(x => (x as FrameworkElement)?.DataContext);

    int itemsCount = overflowItems?.Count() ?? 0;

    if (itemsCount > 0)
    {
      this.SetValue(HasOverflowUsersProperty, true);

      // Narrows the width slightly and measures again once overflow exists, so ToolBarPanel places
      // items again with room left for the overflow button.
      constraint.Width -= 0.01;
      measureSize = base.MeasureOverride(constraint);

      // Update items count
      itemsCount = overflowItems?.Count() ?? 0;
    }

    this.SetValue(OverflowItemsProperty, overflowItems);
    this.SetValue(OverflowItemsCountProperty, itemsCount);
    #endregion

    return measureSize;
  }

  /// <inheritdoc/>
  protected override void OnKeyDown(KeyEventArgs e)
  {
    var focusedElement = e.OriginalSource as UIElement;

    if (focusedElement != null)
    {
      var panel = focusedElement.FindParent<Panel>(false);

      if (panel != null)
      {
        switch (e.Key)
        {
          case Key.End:
            {
              panel.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));

              e.Handled = true;
              break;
            }

          case Key.Home:
            {
              panel.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
              e.Handled = true;
              break;
            }

          case Key.Escape:
            {
              // OfficeToggleButton doesn't close the popup on Esc key.
              // We should close the popup box manually.
              // We should check if the reason of the event was the overflow menu.
              var overflowItemsControl = this.GetOverflowItemsControl();
              if (overflowItemsControl != null && overflowItemsControl.IsKeyboardFocusWithin)
              {
                // Focus moves back onto the toolbar before the overflow closes, so it does not
                // stay inside the closing popup.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
                this.Close();
              }
              break;
            }
        }
      }
    }

    if (!e.Handled)
      base.OnKeyDown(e);
  }

  protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
  {
    base.OnItemsChanged(e);

    // Every element from the toolbar panel up to the toolbar is invalidated, so the intermediate
    // containers measure again and the overflow split is recomputed.
    for (FrameworkElement panel = this.FindToolBarPanel(); panel != this && panel != null; panel = panel.Parent as FrameworkElement)
    {
      panel.InvalidateMeasure();
    }

    this.InvalidateMeasure();
  }

  /// <summary>
  /// Called when [mouse button down].
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
  private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
  {
    // The handler is registered for every ToolBar, so the sender may not be this type. In that
    // case the event is left untouched.
    var toolbar = sender as CollaborationUsersList;

    if (toolbar == null)
      return;

    if (!e.Handled)
    {
      toolbar?.Close();
      e.Handled = true;
    }
    else if (VisualTreeHelper.GetParent(e.OriginalSource as DependencyObject) == null)
    {
      toolbar?.Close();
      e.Handled = true;
    }
  }

  /// <summary>
  /// Handles the IsOverflowOpenChanged event of the CollaborationUsersList control.
  /// </summary>
  /// <param name="d">The d.</param>
  /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
  private static void OnIsOverflowOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    var collaborationUsersList = d as CollaborationUsersList;
    var metadataToolBar = IsOverflowOpenProperty.GetMetadata(typeof(ToolBar))
      as FrameworkPropertyMetadata;

    if (metadataToolBar != null && metadataToolBar.PropertyChangedCallback != null)
    {
      metadataToolBar.PropertyChangedCallback(d, e);
    }

    // The base callback still runs for any other ToolBar.
    if (collaborationUsersList == null)
    {
      return;
    }

    collaborationUsersList.OnOverflowOpenChanged();
  }

  /// <summary>
  /// Closes this instance.
  /// </summary>
  private void Close()
  {
    this.IsOverflowOpen = false;
  }

  /// <summary>
  /// Finds the tool bar panel.
  /// </summary>
  /// <returns></returns>
  private ToolBarPanel FindToolBarPanel()
  {
    return this.GetTemplateChild("PART_ToolBarPanel") as ToolBarPanel;
  }

  /// <summary>
  /// Gets the element that holds generated elements.
  /// </summary>
  /// <returns></returns>
  private System.Collections.Generic.List<UIElement> GetGeneratedItemsCollection()
  {
    var propertyInfo =
      typeof(ToolBarPanel).GetProperty("GeneratedItemsCollection",
        BindingFlags.NonPublic | BindingFlags.Instance);

    var panel = FindToolBarPanel();

    if (panel != null)
    {
      return propertyInfo?.GetValue(panel) as System.Collections.Generic.List<UIElement>;
    }

    return null;
  }

  /// <summary>
  /// Gets the internal items control.
  /// </summary>
  /// <returns></returns>
  private UIElement GetOverflowItemsControl()
  {
    return this.GetTemplateChild("OverflowItemsControl") as UIElement;
  }

  /// <summary>
  /// Called when [force measure update on toolbar panel loaded event].
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
  private void OnToolBarPanelLoaded(object sender, RoutedEventArgs e)
  {
    var panel = sender as ToolBarPanel;

    if (panel == null)
      return;

    panel.Loaded -= this.OnToolBarPanelLoaded;

    // Invalidate the toolbar's measure once the panel is loaded
    this.InvalidateMeasure();
  }

  /// <summary>
  /// Handles the overflow open changed.
  /// </summary>
  private void OnOverflowOpenChanged()
  {
    // Capture the mouse if popup is open. The ToolBar must capture
    // the mouse while its open.
    if (this.IsOverflowOpen)
    {
      // SubTree capture lets clicks outside reach OnMouseButtonDown and close the menu, while
      // clicks inside the overflow still work.
      Mouse.Capture(this, CaptureMode.SubTree);
      this.SetFocusOnToolBarOverflowMenu();
    }
    else
    {
      var overflowItemsControl = this.GetOverflowItemsControl();

      if (overflowItemsControl != null && overflowItemsControl.IsKeyboardFocusWithin)
      {
        // Focus is dropped only if it was inside the closing overflow, so focus held elsewhere is
        // left alone.
        Keyboard.Focus(null);
      }

      // Explicitly remove mouse capture when menu is closed.
      if (Mouse.Captured == this)
      {
        Mouse.Capture(null);
      }
    }
  }

  /// <summary>
  /// Sets the focus on tool bar overflow menu.
  /// </summary>
  private void SetFocusOnToolBarOverflowMenu()
  {
    // Runs at Input priority so the popup content exists before focus moves into it.
    Dispatcher.BeginInvoke(DispatcherPriority.Input,
      new DispatcherOperationCallback(
        (param) =>
        {
          var overflowItemsControl = this.GetOverflowItemsControl();

          if (overflowItemsControl != null)
            overflowItemsControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

          return null;
        }), null);
  }

  /// <summary>
  /// Showing or hiding a user changes which users fit, so layout must be recomputed.
  /// </summary>
  private void UserToggleButtonWithPopupCard_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
    if (e.NewValue is bool)
    {
      this.InvalidateMeasure();
    }
  }
}
