/*
 * A transparent overlay control lets the user drag out a rectangle over a document view with the
 * mouse or with touch, then hands the finished area to a subclass. A press or manipulation start
 * calls InsertRect, which asks CanInsertRect and, if allowed, records StartPoint and shows a
 * zero-size rect. Moves and manipulation deltas call ExtendRect to stretch the rect. Losing mouse
 * capture or completing the manipulation calls AreaSelectCompleted, which clears Dragging and runs
 * OnAreaSelected. While not dragging, the tooltip border follows the pointer. The highlight
 * handler at the end instead derives from InsertAnnotationHandlerBase.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using MiraLor;

using OfficeSuite.Localization;

using PDF;
using PDF.Controls;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    public abstract class InsertAreaHandlerBase : Control, ITouchHandler
    {
        /// <summary>
        /// Drag rectangle taken from the template, positioned by Canvas attached properties;
        /// protected so subclasses can read its final placement and size in OnAreaSelected.
        /// </summary>
        protected Rectangle rect;
        private Border tooltipBorder;

        public static Color DefaultBorderColor = Color.FromRgb(0x70, 0x70, 0x70);

        static InsertAreaHandlerBase()
        {
            // Runs once per type: the default style is whatever application resource is keyed by
            // this type, and becomes null if none is found.
            FrameworkElement.StyleProperty.OverrideMetadata(typeof(InsertAreaHandlerBase), new FrameworkPropertyMetadata(Application.Current.TryFindResource(typeof(InsertAreaHandlerBase))));
        }

        protected InsertAreaHandlerBase(DocumentView documentView)
        {
            this.DocumentView = documentView;
            // Without this, touch input would not raise the Manipulation events that drive the
            // touch path below.
            IsManipulationEnabled = true;
        }

        public DocumentView DocumentView { get; private set; }

        /// <summary>
        /// True from a successful InsertRect until AreaSelectCompleted; it gates both extending and
        /// completing, so a refused start ignores the rest of the gesture.
        /// </summary>
        protected bool Dragging { get; set; }
        public Point StartPoint { get; private set; }

        public Point CurrentPoint { get; private set; }

        public virtual bool IsInsertingAnnotation { get { return false; } }

        /// <summary>
        /// Both virtuals return null unless overridden; a null or whitespace TooltipText keeps the
        /// tooltip hidden.
        /// </summary>
        public virtual string TooltipText { get; }

        public virtual SolidColorBrush SelectionColor { get; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-casts give null when a part is missing or of another type, and the handlers
            // below use these fields without checks, so the template must provide both parts.
            rect = GetTemplateChild("Rect") as Rectangle;

            tooltipBorder = GetTemplateChild("TooltipBorder") as Border;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
            // Capture is taken only when the start is accepted, so moves outside the control still
            // arrive and the button-up release ends the drag through OnLostMouseCapture.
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
                // The tooltip is repositioned even while hidden, so it is already at the pointer
                // when it becomes visible.
                Canvas.SetLeft(tooltipBorder, pos.X);
                Canvas.SetTop(tooltipBorder, pos.Y);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            tooltipBorder.Visibility = Visibility.Hidden;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled = true;
            // Releasing capture raises LostMouseCapture, where the drag is finished; completion
            // therefore also runs if capture is lost for any other reason.
            ReleaseMouseCapture();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (Dragging)
                AreaSelectCompleted();
        }

        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);
            // Translation only, measured in this control's coordinates, so the manipulation origin
            // and offsets match the mouse positions used elsewhere.
            e.Mode = ManipulationModes.Translate;
            e.Handled = true;
            e.ManipulationContainer = this;
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            e.Handled = true;
            base.OnManipulationStarted(e);
            // The result is ignored; if the start is refused, Dragging stays false and later
            // deltas and completion do nothing.
            InsertRect(e.ManipulationOrigin);
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            e.Handled = true;

            if (e.IsInertial)
            {
                // Inertia is cut off so a flick does not keep growing the rectangle; Complete
                // leads on to OnManipulationCompleted.
                e.Complete();
                return;
            }

            base.OnManipulationDelta(e);

            if (Dragging)
            {
                // The cumulative translation is added to the start, e.g. start (100,50) with
                // translation (30,-20) gives (130,30).
                var pt = StartPoint;
                pt += e.CumulativeManipulation.Translation;
                ExtendRect(pt);
            }
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            e.Handled = true;
            base.OnManipulationCompleted(e);
            if (Dragging)
                AreaSelectCompleted();
        }
        
        private bool InsertRect(Point pt)
        {
            if (!CanInsertRect(pt))
                return false;

            StartPoint = pt;
            CurrentPoint = pt;
            Dragging = true;

            tooltipBorder.Visibility = Visibility.Hidden;

            rect.Visibility = Visibility.Visible;
            Canvas.SetLeft(rect, pt.X);
            Canvas.SetTop(rect, pt.Y);
            // Zero size until the first extend, so a tap or click without movement reports an
            // empty area.
            rect.Width = 0;
            rect.Height = 0;

            return true;
        }

        private void ExtendRect(Point pt)
        {
            // When the subclass refuses a point, the last accepted point and size stay in place.
            if(CanExtendRect(pt))
            {
                CurrentPoint = pt;
                // Normalises the rectangle for any drag direction, e.g. start (100,50), current
                // (40,80) gives left 40, top 50, width 60, height 30.
                Canvas.SetLeft(rect, Math.Min(StartPoint.X, CurrentPoint.X));
                Canvas.SetTop(rect, Math.Min(StartPoint.Y, CurrentPoint.Y));
                rect.Width = Math.Abs(StartPoint.X - CurrentPoint.X);
                rect.Height = Math.Abs(StartPoint.Y - CurrentPoint.Y);
            }
        }

        private void AreaSelectCompleted()
        {
            // Cleared before the callback so a throwing OnAreaSelected still ends the drag and a
            // second capture loss does not repeat it.
            Dragging = false;
            try
            {
                OnAreaSelected();
            }
            catch (Exception ex)
            {
                // Errors from the subclass are shown in a dialog over the main window instead of
                // escaping the input handler.
                MSWindow.ShowErrorForException(PDFApplication.MainWindow, ex, PDFApplication.GetErrorMessageId(ex, true));
            }
        }

        protected abstract bool CanInsertRect(Point point);

        protected virtual bool CanExtendRect(Point point)
        {
            return true;
        }

        protected abstract void OnAreaSelected();
    }

    public class InsertHighlightAreaAnnotationHandler : InsertAnnotationHandlerBase
    {
        public InsertHighlightAreaAnnotationHandler(DocumentView documentView) : base(documentView)
        {
        }

        /// <summary>
        /// Inserts a highlight annotation at the start point, focuses it and gives it the active
        /// document's current highlight colour.
        /// </summary>
        protected override PDF.Controls.Annotations.AnnotationView CreateAnnotationView(Point startPoint)
        {
            var annotation = DocumentView.InsertAnnotation<HighlightAnnotation>(startPoint);
            annotation.Focus();
            annotation.Color = PDFApplication.ActivePdfDocumentViewModel.HighlightColor;
            return annotation;
        }

        public override string TooltipText => LocalizersRegistry.Localize("SelectAreaForHighlightTooltip");

        /// <summary>
        /// A new brush is built on each read.
        /// </summary>
        public override SolidColorBrush SelectionColor => new SolidColorBrush(PdfColors.SelectionColor);
    }
}
