/*
 * Draws a collaborator's cursor with a small rounded tag beside it when not hovered, and a popup
 * when the pointer is over the cursor or its popup. Hover handlers all defer one re-evaluation
 * that reads both elements' IsMouseOver flags. The bound CollaborationUserViewModel's
 * OnGoToLocationExecuted event plays a vertical scale animation on the cursor grid. Tag sizing
 * follows the cursor rectangle's height through SizeChanged, except while that animation runs,
 * when the handler is detached and then re-attached on completion.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using QuareFen.Wpf.Controls.Popups;
using MiraLor.ViewModels.Collaboration;

namespace MiraLor.Controls.Collaboration
{
  public partial class CollaborationCursorControl : UserControl
  {
    public CollaborationCursorControl ()
    {
      InitializeComponent();
      xPopup.MouseEnter += PopupMouseEnter;
      xPopup.MouseLeave += PopupMouseLeave;
      xPopup.PreviewMouseWheel += HandleMouseWheel;

      // Keep the no-hover ellipse sized to the cursor
      xCursorRect.SizeChanged += CursorRectSizeChanged;
      DataContextChanged += CollaborationCursorControl_DataContextChanged;

      UpdateUiOnMouseOver();
    }

    /// <summary>
    /// Moves the subscription from the old view model to the new one, so a replaced view model no
    /// longer triggers this control's animation.
    /// </summary>
    private void CollaborationCursorControl_DataContextChanged(object sender,
      DependencyPropertyChangedEventArgs e)
    {
      CollaborationUserViewModel oldVm = e.OldValue as CollaborationUserViewModel;
      if (oldVm != null)
      {
        oldVm.OnGoToLocationExecuted -= PlayAnim;
      }
      CollaborationUserViewModel vm = e.NewValue as CollaborationUserViewModel;
      if (vm != null)
      {
        vm.OnGoToLocationExecuted += PlayAnim;
      }
    }

    private void PlayAnim()
    {
      var scaleTransform = xCursorGrid.RenderTransform as ScaleTransform;
      // Returning before the handler is detached keeps tag resizing attached when no
      // ScaleTransform is present.
      if (scaleTransform == null)
      {
        return;
      }
      // Temporarily stop the dynamic resizing
      xCursorRect.SizeChanged -= CursorRectSizeChanged;
      // A fresh clock per play lets each control complete independently even though the animation
      // object is static.
      AnimationClock clock = ScaleAnimation.CreateClock();
      clock.Completed += ScaleAnimation_Completed;
      scaleTransform.ApplyAnimationClock(ScaleTransform.ScaleYProperty, clock);
    }

    /// <summary>
    /// ScaleAnimation is static and shared by every cursor. Each play uses its own clock, so only
    /// this control's completion re-adds this control's handler.
    /// </summary>
    private void ScaleAnimation_Completed(object sender, EventArgs e)
    {
      // Restore the dynamic resizing
      xCursorRect.SizeChanged += CursorRectSizeChanged;
    }

    #region Event Handlers

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      // The update is queued rather than run inline, and it reads both IsMouseOver flags, so the
      // popup stays open while the pointer is over either element.
      Dispatcher.BeginInvoke(new Action(UpdateUiOnMouseOver));
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      Dispatcher.BeginInvoke(new Action(UpdateUiOnMouseOver));
    }

    private void PopupMouseEnter(object sender, MouseEventArgs e)
    {
      Dispatcher.BeginInvoke(new Action(UpdateUiOnMouseOver));
    }

    private void PopupMouseLeave(object sender, MouseEventArgs e)
    {
      Dispatcher.BeginInvoke(new Action(UpdateUiOnMouseOver));
    }

    private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Mark the wheel event as handled, to prevent scrolling an underlying ScrollViewer
      e.Handled = true;
    }

    private void CursorRectSizeChanged(object sender, SizeChangedEventArgs e)
    {
      UpdateNoHoverEllipseSize();
    }

    #endregion

    #region Minimal UI

    private const int MinimalEllipseHeight = 6;
    private const int MinimalEllipseWidth = 9;

    private static Duration ScaleAnimDuration { get; } =
      TimeSpan.FromMilliseconds(250);

    /// <summary>
    /// ScaleY goes from 2 to 1 over 250 ms, and HoldEnd keeps it at 1 afterwards.
    /// </summary>
    private static DoubleAnimation ScaleAnimation { get; } =
      new DoubleAnimation(2, 1, ScaleAnimDuration, FillBehavior.HoldEnd);

    public const double DefaultCursorWidth = 3;

    private void UpdateUiOnMouseOver()
    {
      bool isMouseOver = xPopup.IsMouseOver || xParent.IsMouseOver;
      xNoHoverCanvas.Visibility = isMouseOver ? Visibility.Hidden : Visibility.Visible;
      xPopup.IsOpen = isMouseOver;
    }

    private void UpdateNoHoverEllipseSize()
    {
      double cursorHeight = xCursorRect.ActualHeight;

      // The tag scales with the cursor but has a floor: height 20 gives max(5, 6) = 6 by max(8, 9)
      // = 9; height 40 gives 10 by 16.
      double ellipseHeight = Math.Max(cursorHeight * 0.25, MinimalEllipseHeight);
      double ellipseWidth = Math.Max(cursorHeight * 0.4, MinimalEllipseWidth);

      // For height 40, leftOffset is 8 and radius 5, so the canvas is 8 + 3 + 1 = 12 wide, the
      // border is 19 wide with corner radius 5, and it sits at Canvas.Left -8.
      double leftOffset = ellipseWidth * 0.5;
      double radius = ellipseHeight * 0.5;

      xNoHoverCanvas.Height = ellipseHeight;
      xNoHoverCanvas.Width = leftOffset + DefaultCursorWidth + 1;

      xNoHoverBorder.Height = ellipseHeight;
      xNoHoverBorder.Width = ellipseWidth + DefaultCursorWidth;
      xNoHoverBorder.CornerRadius = new CornerRadius(radius);
      xNoHoverBorder.SetValue(Canvas.LeftProperty, -leftOffset);
    }
    #endregion
  }
}
