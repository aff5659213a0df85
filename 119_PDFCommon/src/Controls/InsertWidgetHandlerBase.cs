/*
 * An overlay control lets the user place a form widget by clicking or dragging a rectangle over a
 * document view, with the mouse or touch. While hovering, a ghost rectangle and four dashed guide
 * lines follow the pointer; a press that DocumentView.CanInsertObjectAtPoint accepts sets
 * StartPoint and Dragging, and moves or manipulation deltas stretch the rectangle. Losing capture
 * or completing the manipulation calls CreateWidget, which asks the subclass for a view at
 * StartPoint, sizes it from the rectangle with default and minimum sizes, and passes it to
 * OnWidgetCreated. Dragging is a read-only dependency property, so styles and triggers can react
 * to it. The cursor shows where insertion is allowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using MiraLor;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Cursors = System.Windows.Input.Cursors;

namespace PDFCommon.Controls
{
    public abstract class InsertWidgetHandlerBase : Control, ITouchHandler
    {
        private Rectangle rect;
        private Border tooltipBorder;
        private Rectangle leftVerticalDashLine, rightVerticalDashLine, topHorizontalDashLine, bottomHorizontalDashLine;

        /// <summary>
        /// The key stays private so only this class can set Dragging; the public DraggingProperty
        /// lets templates and bindings read it.
        /// </summary>
        private static readonly DependencyPropertyKey DraggingPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Dragging), typeof(bool), typeof(InsertWidgetHandlerBase), new PropertyMetadata(false));
        public static readonly DependencyProperty DraggingProperty = DraggingPropertyKey.DependencyProperty;

        static InsertWidgetHandlerBase()
        {
            FrameworkElement.StyleProperty.OverrideMetadata(typeof(InsertWidgetHandlerBase), new FrameworkPropertyMetadata(Application.Current.TryFindResource(typeof(InsertWidgetHandlerBase))));
        }

        public bool Dragging
        {
            get { return (bool)GetValue(DraggingProperty); }
            private set { SetValue(DraggingPropertyKey, value); }
        }

        public DocumentView DocumentView { get; }

        protected InsertWidgetHandlerBase(DocumentView documentView)
        {
            DocumentView = documentView;
            // Needed for touch to raise the Manipulation events used below.
            IsManipulationEnabled = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Every part is cast with as and used without null checks, so the template must supply
            // all six.
            rect = GetTemplateChild("Rect") as Rectangle;

            tooltipBorder = GetTemplateChild("TooltipBorder") as Border;
            leftVerticalDashLine = GetTemplateChild("LeftVerticalDashLine") as Rectangle;
            rightVerticalDashLine = GetTemplateChild("RightVerticalDashLine") as Rectangle;
            topHorizontalDashLine = GetTemplateChild("TopHorizontalDashLine") as Rectangle;
            bottomHorizontalDashLine = GetTemplateChild("BottomHorizontalDashLine") as Rectangle;
        }
        public Point StartPoint { get; private set; }

        public Point CurrentPoint { get; private set; }

        /// <summary>
        /// Always true and not overridable, unlike the area handler.
        /// </summary>
        public bool IsInsertingAnnotation { get { return true; } }

        /// <summary>
        /// Both default to 0 unless overridden; CreateWidget uses them for zero-size clicks and for
        /// resetting the rectangle.
        /// </summary>
        public virtual double DefaultRectWidth { get; }

        public virtual double DefaultRectHeight { get; }

        public virtual string TooltipText { get; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
            if (InsertRect(e.GetPosition(this)))
                CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var pos = e.GetPosition(this);
            if (Dragging)
                ExtendRect(pos);
            else
            {
                if (!string.IsNullOrWhiteSpace(TooltipText))
                {
                    tooltipBorder.Visibility = Visibility.Visible;
                }
                Canvas.SetLeft(tooltipBorder, pos.X);
                Canvas.SetTop(tooltipBorder, pos.Y);

                // The ghost rectangle keeps its current size and is placed with its top-left at
                // the pointer.
                rect.Visibility = Visibility.Visible;
                Canvas.SetLeft(rect, pos.X);
                Canvas.SetTop(rect, pos.Y);

                leftVerticalDashLine.Visibility = Visibility.Visible;
                Canvas.SetLeft(leftVerticalDashLine, pos.X);
                rightVerticalDashLine.Visibility = Visibility.Visible;
                // The margin is reset so the right guide sits exactly on the rectangle's right
                // edge, e.g. pointer x 200 with ActualWidth 120 puts it at 320.
                rightVerticalDashLine.Margin = new Thickness(0);
                Canvas.SetLeft(rightVerticalDashLine, pos.X + rect.ActualWidth);

                topHorizontalDashLine.Visibility = Visibility.Visible;
                Canvas.SetTop(topHorizontalDashLine, pos.Y);
                bottomHorizontalDashLine.Visibility = Visibility.Visible;
                bottomHorizontalDashLine.Margin = new Thickness(0);
                // The bottom guide is placed the same way, at the pointer y plus the rectangle's
                // ActualHeight.
                Canvas.SetTop(bottomHorizontalDashLine, pos.Y + rect.ActualHeight);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            tooltipBorder.Visibility = Visibility.Hidden;
            // Leaving the control hides the tooltip, the ghost rectangle and all four guides
            // together.
            rect.Visibility = Visibility.Hidden;

            topHorizontalDashLine.Visibility = Visibility.Hidden;
            bottomHorizontalDashLine.Visibility = Visibility.Hidden;
            leftVerticalDashLine.Visibility = Visibility.Hidden;
            rightVerticalDashLine.Visibility = Visibility.Hidden;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled = true;
            ReleaseMouseCapture();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Capture loss finishes the drag, whether it came from button-up or another cause.
            if (Dragging)
                CreateWidget();
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            // A read-only view falls back to the base cursor handling.
            if (!DocumentView.IsReadOnly)
            {
                if (Dragging)
                {
                    // Always a cross while dragging, without asking the view again.
                    e.Cursor = Cursors.Cross;
                    e.Handled = true;            
                    return;
                }

                // Otherwise the cursor tells whether the view would accept an object at the
                // pointer.
                if (DocumentView.CanInsertObjectAtPoint(e.GetPosition(DocumentView)))
                {
                    e.Cursor = Cursors.Cross;
                    e.Handled = true;
                }
                else
                {
                    e.Cursor = Cursors.No;
                    e.Handled = true;
                }
            }
            else
                base.OnQueryCursor(e);
        }

        /// <summary>
        /// Returning null means nothing was created; CreateWidget then stops without resizing or
        /// calling OnWidgetCreated.
        /// </summary>
        protected abstract WidgetView CreateWidget(Point pt);
        protected abstract void OnWidgetCreated(WidgetView view);

        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);
            // Translation only, in this control's coordinates, to match the mouse path.
            e.Mode = ManipulationModes.Translate;
            e.Handled = true;
            e.ManipulationContainer = this;
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            e.Handled = true;
            base.OnManipulationStarted(e);
            // The result is ignored; a refused start leaves Dragging false, so deltas and
            // completion do nothing.
            InsertRect(e.ManipulationOrigin);
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            e.Handled = true;

            if (e.IsInertial)
            {
                // Inertia is cut off so a flick does not keep resizing; Complete moves on to
                // completion.
                e.Complete();
                return;
            }

            base.OnManipulationDelta(e);

            if (Dragging)
            {
                var pt = StartPoint;
                // Start plus cumulative offset, e.g. start (100,50) and translation (30,-20) give
                // (130,30).
                pt += e.CumulativeManipulation.Translation;
                ExtendRect(pt);
            }
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            e.Handled = true;
            base.OnManipulationCompleted(e);
            if (Dragging)
            {
                CreateWidget();
            }
        }

        private bool InsertRect(Point pt)
        {
            if (!DocumentView.CanInsertObjectAtPoint(pt))
            {
                return false;
            }

            StartPoint = pt;
            Dragging = true;

            tooltipBorder.Visibility = Visibility.Hidden;

            topHorizontalDashLine.Visibility = Visibility.Hidden;
            bottomHorizontalDashLine.Visibility = Visibility.Hidden;
            leftVerticalDashLine.Visibility = Visibility.Hidden;
            rightVerticalDashLine.Visibility = Visibility.Hidden;

            // Width and height are not reset here, so a click without movement creates a widget of
            // the size left from the previous creation.
            Canvas.SetLeft(rect, pt.X);
            Canvas.SetTop(rect, pt.Y);

            return true;
        }

        private void ExtendRect(Point pt)
        {
            CurrentPoint = pt;
            // Normalised for any drag direction, e.g. start (100,50), current (40,80) gives left
            // 40, top 50, width 60, height 30.
            Canvas.SetLeft(rect, Math.Min(StartPoint.X, CurrentPoint.X));
            Canvas.SetTop(rect, Math.Min(StartPoint.Y, CurrentPoint.Y));
            rect.Width = Math.Abs(StartPoint.X - CurrentPoint.X);
            rect.Height = Math.Abs(StartPoint.Y - CurrentPoint.Y);
        }

        private void CreateWidget()
        {
            // Cleared first so a null view or an exception still ends the drag.
            Dragging = false;
            try
            {
                var view = CreateWidget(StartPoint);
                if (view == null)
                    return;

                view.Focus();

                // The top-left comes from the rectangle's Canvas offsets, already normalised by
                // ExtendRect.
                Point point = new Point(Canvas.GetLeft(rect), Canvas.GetTop(rect));
                Size size = new Size(rect.Width, rect.Height);
                // A zero width takes the default when one is set, otherwise at least 20: width 0
                // with default 150 gives 150, width 0 with default 0 gives 20, width 12 gives 20,
                // width 80 stays 80. Height follows the same rule.
                size.Width = size.Width == 0d && DefaultRectWidth > 0d ?
                    DefaultRectWidth :
                    Math.Max(size.Width, 20d);
                size.Height = size.Height == 0d && DefaultRectHeight > 0d ?
                    DefaultRectHeight :
                    Math.Max(size.Height, 20d);
                DocumentView.SetAnnotationRect(view, new Rect(point, size));

                OnWidgetCreated(view);

                // Resets the ghost to the default size for the next hover preview and for later
                // clicks without movement.
                rect.Width = DefaultRectWidth;
                rect.Height = DefaultRectHeight;
            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog over the main window rather than escaping the input
                // handler.
                MSWindow.ShowErrorForException(PDFApplication.MainWindow, ex, PDFApplication.GetErrorMessageId(ex, true));
            }
        }
    }
}
