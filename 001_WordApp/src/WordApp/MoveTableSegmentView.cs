/*
 * Turns a press on a table segment into either a click-selection or a drag that moves the table.
 * Mouse-down records the press point, mouse-move compares the pointer against it, and mouse-up
 * either finishes the move or runs a selection at the release point. The shared fields
 * _mouseDownPoint and _isMoving carry the gesture from press to release. The control stays visible
 * while it is active, dragging or hovered.
 */
using DocumentsPlugin.Plugins.Table.ViewModel.SubSegments.SelectAndMove;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace WordApp
{
    [TemplatePart(Name = "PART_MoveRectange", Type = typeof(Rectangle))]
    public class MoveTableSegmentView : BaseTableSegmentView
    {
        /// <summary>
        /// A drag begins once the pointer moves at least 5 units along either axis.
        /// </summary>
        private static Vector MinDragMove = new Vector(5d, 5d);

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(MoveTableSegmentView),
            new PropertyMetadata(IsActivePropertyChangedCallback)
        );

        public static readonly DependencyProperty ParentViewProperty = DependencyProperty.Register(
            nameof(ParentView), typeof(TableSelectionView), typeof(MoveTableSegmentView),
            new PropertyMetadata(null)
        );

        private Point? _mouseDownPoint;
        private bool _isMoving;
        private bool _isMouseOver;

        protected TableSelectAndMoveSegmentViewModel SelectAndMoveViewModel => DataContext as TableSelectAndMoveSegmentViewModel;
        protected Rectangle MoveRect { get; set; }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public TableSelectionView ParentView
        {
            get => (TableSelectionView)GetValue(ParentViewProperty);
            set => SetValue(ParentViewProperty, value);
        }

        private static void IsActivePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MoveTableSegmentView)?.UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // Hidden rather than Collapsed keeps the control's layout space while it is not shown.
            bool isVisible = IsActive || _isMoving || _isMouseOver;
            Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must supply a Rectangle named PART_MoveRectange, because the next line
            // dereferences it.
            MoveRect = (Rectangle)GetTemplateChild("PART_MoveRectange");
            MoveRect.Visibility = Visibility.Hidden;

            UpdateVisibility();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            _isMouseOver = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _isMouseOver = false;
            UpdateVisibility();
        }

        protected override void OnMouseDownImpl(object sender, MouseEventArgs e)
        {
            base.OnMouseDownImpl(sender, e);

            // The press point is taken relative to the sender's parent, the same frame that
            // mouse-move uses, so the two points can be subtracted.
            _mouseDownPoint = e.GetPosition((sender as FrameworkElement).Parent as IInputElement);
        }

        protected override void OnMouseUpImpl(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseUpImpl(sender, e);

            // A release without crossing the drag threshold counts as a click, not a move.
            if (_isMoving)
            {
                ParentView.SelectedInfo = null;
                SelectAndMoveViewModel?.EndMoveTable();
            }
            else
            {
                ViewModel?.BeginSelection();

                // The release point is converted from element coordinates to table coordinates
                // before EndSelection receives it.
                Point mousePosInElement = e.GetPosition(sender as IInputElement);
                Point mousePosInTable = TranslateToView(mousePosInElement);
                ViewModel?.EndSelection(mousePosInTable);
            }

            MoveRect.Visibility = Visibility.Hidden;
            // _isMoving is cleared before UpdateVisibility, so the control hides unless it is
            // active or hovered.
            _isMoving = false;
            UpdateVisibility();
            _mouseDownPoint = null;
        }

        protected override void OnMouseMoveImpl(object sender, MouseEventArgs e)
        {
            base.OnMouseMoveImpl(sender, e);

            if (_mouseDownPoint != null)
            {
                // The delta is cumulative from the press point, not from the previous event. For
                // example, a press at (10,10) and a move to (13,16) give (3,6); since 6 ≥ 5, the
                // move starts and DeltaMoveTable receives (3,6).
                Vector delta = e.GetPosition((sender as FrameworkElement).Parent as IInputElement) - _mouseDownPoint.Value;

                if (!_isMoving &&
                    (Math.Abs(delta.X) >= MinDragMove.X ||
                     Math.Abs(delta.Y) >= MinDragMove.Y))
                {
                    SelectAndMoveViewModel?.StartMoveTable();
                    _isMoving = true;
                    // While dragging, the parent view's selection points at this segment's owner;
                    // mouse-up clears it again.
                    ParentView.SelectedInfo = ViewModel.Owner;
                    MoveRect.Visibility = Visibility.Visible;
                }

                if (_isMoving)
                {
                    SelectAndMoveViewModel?.DeltaMoveTable(delta);
                }
            }
        }
    }
}
