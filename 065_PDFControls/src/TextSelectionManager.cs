/*
 * Shows two touch-draggable selection handles over one UI element at a time and turns touches on
 * them into bubbling routed events. A single private adorner, created when AdornedElement is set,
 * holds each handle's owner element and two anchor points in that owner's coordinates; it draws
 * the handles and hit-tests only over them. A touch on a handle raises HandlePress, each
 * non-inertial manipulation delta raises HandleDrag, and lifting the finger raises HandleRelease.
 * All three are raised on the handle's owner with a point in owner coordinates. Callers position,
 * hide, swap and redraw handles through the static methods, most of which do nothing while no
 * adorner exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PDF.Controls
{
    using Point = System.Windows.Point;

    /// <summary>
    /// Carries the handle index and a point kept in the handle owner's coordinates; GetPosition
    /// converts it for any other element on request.
    /// </summary>
    public class TextHandleEventArgs : RoutedEventArgs
    {
        private UIElement mHandelsOwner;
        private Point mPoint;

        public int SelectedHandle { get; private set; }

        public TextHandleEventArgs(RoutedEvent routedEvent, UIElement handlesOwner, Point point, int selectedHandle)
            : base(routedEvent, handlesOwner)
        {
            mHandelsOwner = handlesOwner;
            mPoint = point;
            SelectedHandle = selectedHandle;
        }

        /// <summary>
        /// The point is converted at call time, so the result reflects the current layout of both
        /// elements.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return mHandelsOwner.TranslatePoint(mPoint, relativeTo);
        }
    }

    public static class TextSelectionManager
    {
        /// <summary>
        /// All three events bubble up from the handle owner, so an ancestor can handle the handles
        /// of several child elements in one place.
        /// </summary>
        public static readonly RoutedEvent HandlePressEvent = EventManager.RegisterRoutedEvent(
            "HandlePress",
            RoutingStrategy.Bubble,
            typeof(EventHandler<TextHandleEventArgs>),
            typeof(TextSelectionManager));

        public static readonly RoutedEvent HandleDragEvent = EventManager.RegisterRoutedEvent(
            "HandleDrag",
            RoutingStrategy.Bubble,
            typeof(EventHandler<TextHandleEventArgs>),
            typeof(TextSelectionManager));

        public static readonly RoutedEvent HandleReleaseEvent = EventManager.RegisterRoutedEvent(
            "HandleRelease",
            RoutingStrategy.Bubble,
            typeof(EventHandler<TextHandleEventArgs>),
            typeof(TextSelectionManager));

        /// <summary>
        /// Attached-event accessors in the Add/Remove…Handler pattern used by XAML; anything that
        /// is not a UIElement is silently ignored.
        /// </summary>
        public static void AddHandlePressHandler(DependencyObject element, EventHandler<TextHandleEventArgs> handler)
        {
            var uiElement = element as UIElement;
            if (uiElement != null)
                uiElement.AddHandler(TextSelectionManager.HandlePressEvent, handler);
        }

        public static void RemoveHandlePressHandler(DependencyObject element, EventHandler<TextHandleEventArgs> handler)
        {
            var uiElement = element as UIElement;
            if (uiElement != null)
                uiElement.RemoveHandler(TextSelectionManager.HandlePressEvent, handler);
        }

        public static void AddHandleDragHandler(DependencyObject element, EventHandler<TextHandleEventArgs> handler)
        {
            var uiElement = element as UIElement;
            if (uiElement != null)
                uiElement.AddHandler(TextSelectionManager.HandleDragEvent, handler);
        }

        public static void RemoveHandleDragHandler(DependencyObject element, EventHandler<TextHandleEventArgs> handler)
        {
            var uiElement = element as UIElement;
            if (uiElement != null)
                uiElement.RemoveHandler(TextSelectionManager.HandleDragEvent, handler);
        }

        public static void AddHandleReleaseHandler(DependencyObject element, EventHandler<TextHandleEventArgs> handler)
        {
            var uiElement = element as UIElement;
            if (uiElement != null)
                uiElement.AddHandler(TextSelectionManager.HandleReleaseEvent, handler);
        }

        public static void RemoveHandleReleaseHandler(DependencyObject element, EventHandler<TextHandleEventArgs> handler)
        {
            var uiElement = element as UIElement;
            if (uiElement != null)
                uiElement.RemoveHandler(TextSelectionManager.HandleReleaseEvent, handler);
        }



        /// <summary>
        /// Draws, hit-tests and tracks touches for both handles. Positions are stored in owner
        /// coordinates and translated to adorner coordinates at each render and hit test.
        /// </summary>
        class TextHandlesAdorner : Adorner
        {
            /// <summary>
            /// CalcCenter applies this in owner units, while IsPressed and DrawHandler use it in
            /// adorner units.
            /// </summary>
            static double Radius { get { return 10; } }

            public bool IsFirstHandleVisible
            {
                get { return mHandles[0].IsVisible; }
                set
                {
                    // Both visibility setters redraw only on an actual change.
                    if (IsFirstHandleVisible == value)
                        return;

                    mHandles[0].IsVisible = value;
                    InvalidateVisual();
                }
            }

            public bool IsSecondHandleVisible
            {
                get { return mHandles[1].IsVisible; }
                set
                {
                    if (mHandles[1].IsVisible == value)
                        return;

                    mHandles[1].IsVisible = value;
                    InvalidateVisual();
                }
            }

            public UIElement FirstHandleOwner => mHandles[0].Owner;
            public UIElement SecondHandleOwner => mHandles[1].Owner;

            /// <summary>
            /// A default entry has no owner and is invisible; DrawHandler and IsPressed check
            /// IsVisible first, so such an entry is never drawn or hit.
            /// </summary>
            struct HandleInfo
            {
                public UIElement Owner;
                public Point Point1;
                public Point Point2;
                public bool IsVisible;
            }

            /// <summary>
            /// Index 0 is the first handle and 1 the second; SwapHandles exchanges the entries.
            /// </summary>
            private HandleInfo[] mHandles = new HandleInfo[2];
            /// <summary>
            /// After a press, holds the current drag position in the selected handle's owner
            /// coordinates, not the finger position.
            /// </summary>
            private Point mStartPoint;
            private int mSelectedHandle;

            public TextHandlesAdorner(UIElement adornedElement)
                : base(adornedElement)
            {
                // Manipulation must be enabled for the manipulation overrides below to be called.
                // The adorner is not focusable, so touching a handle leaves keyboard focus where
                // it is.
                IsManipulationEnabled = true;
                Focusable = false;
            }

            public void SwapHandles()
            {
                var item = mHandles[0];
                mHandles[0] = mHandles[1];
                mHandles[1] = item;
                InvalidateVisual();
            }

            /// <summary>
            /// Only points on a visible handle count as hits, so touches elsewhere pass through to
            /// the adorned content.
            /// </summary>
            protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
            {
                Vector distance = new Vector();

                if (IsPressed(mHandles[0], hitTestParameters.HitPoint, ref distance) ||
                    IsPressed(mHandles[1], hitTestParameters.HitPoint, ref distance))
                    return base.HitTestCore(hitTestParameters);

                return null;
            }

            protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters)
            {
                return base.HitTestCore(hitTestParameters);
            }

            /// <summary>
            /// The second handle is drawn last, and so on top where the two overlap.
            /// </summary>
            protected override void OnRender(DrawingContext drawingContext)
            {
                DrawHandler(drawingContext, mHandles[0]);
                DrawHandler(drawingContext, mHandles[1]);
            }

            private void DrawHandler(DrawingContext context, HandleInfo handle)
            {
                if (!handle.IsVisible)
                    return;

                // Draws a white disc of radius 8 with a 2-unit black outline, centred on the point
                // from CalcCenter.
                SolidColorBrush br = new SolidColorBrush(Colors.White);
                br.Opacity = 1;
                Pen pen = new Pen(new SolidColorBrush(Colors.Black), 2.0);
                Point point = CalcCenter(handle.Point1, handle.Point2);
                point = handle.Owner.TranslatePoint(point, this);
                context.DrawEllipse(br, pen, point, Radius - 2, Radius - 2);
            }

            /// <summary>
            /// Returns true only if the owner or either point changed, letting callers skip a
            /// redraw.
            /// </summary>
            private static bool UpdatePosition(
                ref HandleInfo handle,
                UIElement source,
                Point pt1, Point pt2)
            {
                if (handle.Owner == source &&
                    handle.Point1 == pt1 && handle.Point2 == pt2)
                    return false;

                handle.Owner = source;
                handle.Point1 = pt1;
                handle.Point2 = pt2;

                return true;
            }

            public void SetFirstHandlePosition(UIElement source, Point pt1, Point pt2)
            {
                if (UpdatePosition(ref mHandles[0], source, pt1, pt2))
                    InvalidateVisual();

                // Making the handle visible redraws by itself when it was hidden, so a hidden
                // handle reappears even at an unchanged position.
                IsFirstHandleVisible = true;
            }

            public void SetSecondHandlePosition(UIElement source, Point pt1, Point pt2)
            {
                if (UpdatePosition(ref mHandles[1], source, pt1, pt2))
                    InvalidateVisual();

                IsSecondHandleVisible = true;
            }

            /// <summary>
            /// Tests a square of ±Radius around the drawn centre, in adorner coordinates. On a hit,
            /// distance becomes the vector from the touch point to the midpoint of Point1 and
            /// Point2, in owner coordinates. Example: midpoint (50,20) and touch at (52,31) give
            /// distance (−2,−11).
            /// </summary>
            private bool IsPressed(HandleInfo handle, Point pt, ref Vector distance)
            {
                if (!handle.IsVisible)
                    return false;

                Point handlePt = handle.Owner.TranslatePoint(CalcCenter(handle.Point1, handle.Point2), this);
                if (Math.Abs(pt.X - handlePt.X) > Radius)
                    return false;
                if (Math.Abs(pt.Y - handlePt.Y) > Radius)
                    return false;

                handlePt.X = (handle.Point1.X + handle.Point2.X) / 2;
                handlePt.Y = (handle.Point1.Y + handle.Point2.Y) / 2;

                distance = handlePt - TranslatePoint(pt, handle.Owner);

                return true;
            }

            /// <summary>
            /// Places the handle just past the lower end of the segment. The points are ordered so
            /// pt1 is higher, or further left on a tie, then pt2 is pushed Radius further along
            /// pt1→pt2. Example: pt1 (0,0) and pt2 (0,20) give length 20, offset (0,10) and centre
            /// (0,30).
            /// </summary>
            private Point CalcCenter(Point pt1, Point pt2)
            {
                if (pt1.Y > pt2.Y ||
                    (pt1.Y == pt2.Y && pt1.X > pt2.X))
                {
                    Point tmp = pt1;
                    pt1 = pt2;
                    pt2 = tmp;
                }

                double length = Math.Sqrt((pt2.X - pt1.X) * (pt2.X - pt1.X) +
                                          (pt2.Y - pt1.Y) * (pt2.Y - pt1.Y));

                // Coincident points have no direction, so the handle sits on them.
                if (length == 0)
                    return pt2;

                double offsetX = Radius * (pt2.X - pt1.X) / length;
                double offsetY = Radius * (pt2.Y - pt1.Y) / length;

                pt2.X += offsetX;
                pt2.Y += offsetY;

                return pt2;
            }

            protected override void OnTouchDown(TouchEventArgs e)
            {
                mStartPoint = e.GetTouchPoint(this).Position;

                Vector distance = new Vector();
                // The second handle is tested first, so it wins where the two overlap, matching it
                // being drawn on top.
                if (IsPressed(mHandles[1], mStartPoint, ref distance))
                    mSelectedHandle = 1;
                else if (IsPressed(mHandles[0], mStartPoint, ref distance))
                    mSelectedHandle = 0;
                else
                {
                    // A touch on no handle is still marked handled and raises no event.
                    e.Handled = true;
                    base.OnTouchDown(e);
                    return;
                }

                // Adding distance to the touch position in owner coordinates makes the start point
                // the midpoint of the pressed handle's anchors. The finger's offset from that
                // point therefore does not shift the selection.
                mStartPoint = TranslatePoint(mStartPoint, mHandles[mSelectedHandle].Owner) + distance;

                RoutedEventArgs arg = new TextHandleEventArgs(HandlePressEvent, mHandles[mSelectedHandle].Owner, mStartPoint, mSelectedHandle);
                mHandles[mSelectedHandle].Owner.RaiseEvent(arg);
            }

            /// <summary>
            /// WPF starts inertia when the contacts are lifted, which is why HandleRelease is
            /// raised here.
            /// </summary>
            protected override void OnManipulationInertiaStarting(
                ManipulationInertiaStartingEventArgs e)
            {
                e.Handled = true;
                base.OnManipulationInertiaStarting(e);

                // The point is in the owner's coordinates, so the event's handle owner is the
                // handle's owner, as in the drag events.
                RoutedEventArgs arg = new TextHandleEventArgs(HandleReleaseEvent, mHandles[mSelectedHandle].Owner, mStartPoint, mSelectedHandle);
                mHandles[mSelectedHandle].Owner.RaiseEvent(arg);
            }

            protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
            {
                // Only translation is tracked; rotation and scaling are not.
                e.Mode = ManipulationModes.Translate;
                base.OnManipulationStarting(e);

                e.Handled = true;
            }

            protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
            {
                e.Handled = true;
                base.OnManipulationCompleted(e);
            }

            protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
            {
                base.OnManipulationDelta(e);
                e.Handled = true;
                // Inertial deltas end the manipulation at once, so no drag events follow the
                // release.
                if (e.IsInertial)
                {
                    e.Complete();
                    return;
                }

                // The drag point accumulates translation deltas from the press position, so
                // handlers get the anchor point moved by the finger's travel.
                mStartPoint.X += e.DeltaManipulation.Translation.X;
                mStartPoint.Y += e.DeltaManipulation.Translation.Y;

                RoutedEventArgs arg = new TextHandleEventArgs(HandleDragEvent, mHandles[mSelectedHandle].Owner, mStartPoint, mSelectedHandle);
                mHandles[mSelectedHandle].Owner.RaiseEvent(arg);
            }
        }

        #region Singleton

        // Make this a singleton
        private static TextHandlesAdorner mAdorner;

        #endregion

        #region PoC event handling

        /// <summary>
        /// These accessors report false or null while no adorner exists.
        /// </summary>
        public static bool IsFirstHandleVisible => mAdorner != null && mAdorner.IsFirstHandleVisible;
        public static bool IsSecondHandleVisible => mAdorner != null && mAdorner.IsSecondHandleVisible;

        /// <summary>
        /// Setting moves the single adorner from the old element's adorner layer to the new
        /// element's, or removes it on null. If the new element has no adorner layer above it, no
        /// adorner is created and this reads back null.
        /// </summary>
        public static UIElement AdornedElement
        {
            get { return mAdorner?.AdornedElement; }
            set { UpdateAdorner(value); }
        }

        /// <summary>
        /// Does nothing until an adorner exists; otherwise it positions and shows the handle.
        /// </summary>
        internal static void SetFirstHandlePosition(UIElement source, Point point1, Point point2)
        {
            if (AdornedElement == null)
                return;
            mAdorner.SetFirstHandlePosition(source, point1, point2);
        }

        internal static void SetSecondHandlePosition(UIElement source, Point point1, Point point2)
        {
            if (AdornedElement == null)
                return;
            mAdorner.SetSecondHandlePosition(source, point1, point2);
        }

        internal static void HideFirstHandle()
        {
            if (mAdorner == null)
                return;
            mAdorner.IsFirstHandleVisible = false;
        }

        internal static void HideSecondHandle()
        {
            if (mAdorner == null)
                return;
            mAdorner.IsSecondHandleVisible = false;
        }

        internal static void HideTextHandles()
        {
            if (mAdorner == null)
                return;
            mAdorner.IsFirstHandleVisible = false;
            mAdorner.IsSecondHandleVisible = false;
        }

        /// <summary>
        /// An adorner is built anew for every change of element. Handle positions and visibility
        /// therefore start empty on the new element.
        /// </summary>
        private static TextHandlesAdorner UpdateAdorner(UIElement source)
        {
            if (mAdorner != null &&
                mAdorner.AdornedElement != source)
            {
                var parentLayer1 = AdornerLayer.GetAdornerLayer(mAdorner.AdornedElement);
                if (parentLayer1 != null)
                    parentLayer1.Remove(mAdorner);
                mAdorner = null;
            }

            if (mAdorner == null && source != null)
            {
                var parentLayer = AdornerLayer.GetAdornerLayer(source);
                if (parentLayer != null)
                {
                    mAdorner = new TextHandlesAdorner(source);
                    parentLayer.Add(mAdorner);
                }
            }

            return mAdorner;
        }

        /// <summary>
        /// Unlike the other helpers, this one calls the adorner directly, so AdornedElement must be
        /// set first.
        /// </summary>
        public static void SwapHandles()
        {
            mAdorner.SwapHandles();
        }

        /// <summary>
        /// Redraws only for the adorned element. Handle positions are translated during rendering,
        /// so a redraw is enough to follow layout changes of the owners.
        /// </summary>
        internal static void UpdateHandles(UIElement element)
        {
            if (AdornedElement != element)
                return;
            mAdorner.InvalidateVisual();
        }

        public static UIElement FirstHandleOwner => mAdorner?.FirstHandleOwner;
        public static UIElement SecondHandleOwner => mAdorner?.SecondHandleOwner;

        #endregion
    }
}
