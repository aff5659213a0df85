/*
 * Edits one layout element. It caches the element's box and CTM and passes focus and undo/redo
 * state on to the element. All four z-order commands go through one helper. That helper refuses in
 * read-only views; otherwise it moves the element, refreshes the geometry, saves the layout and
 * clears the element's undo stack. The CanBringForward and CanSendBackward queries report false
 * when the view is read-only or when the layout query throws.
 */
using PDF;
using System;
using System.Linq;

namespace PDF.Controls.Editing
{
    public class SingleElementEditor : PageElementEditor
    {
        internal SingleElementEditor(PageEditorView view, LayoutElement element) : base(view, element)
        {
            BoundingBox = element.BoundingBox;
            // BoundingBox stays in element space, and CTM maps it onto the page.
            CTM = view.Layout.CalcCTM(element);
        }

        public override void Focus()
        {
            base.Focus();
            LayoutElement.Focus();
        }

        public override bool CanUndo => LayoutElement.CanUndo;

        public override bool CanRedo => LayoutElement.CanRedo;

        /// <summary>
        /// The edited element is taken as the last entry of the base class's element list.
        /// </summary>
        internal LayoutElement LayoutElement => LayoutElements.Last();

        internal override void OnTransformEnd()
        {
            base.OnTransformEnd();
            // A finished transform changes where the element sits, so the CTM is read again.
            CTM = View.Layout.CalcCTM(LayoutElement);
        }

        protected override void UpdateView()
        {
            // Box and CTM are refreshed before base.UpdateView so the base sees the current
            // geometry.
            BoundingBox = LayoutElement.BoundingBox;
            CTM = View.Layout.CalcCTM(LayoutElement);
            base.UpdateView();
        }

        public override bool CanBringForward
        {
            get
            {
                if (View.IsReadOnly)
                    return false;
                try
                {
                    // Any exception from the layout query is treated as "cannot move".
                    return View.Layout.CanBringForward(LayoutElement);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public override bool CanSendBackward
        {
            get
            {
                if (View.IsReadOnly)
                    return false;
                try
                {
                    return View.Layout.CanSendBackward(LayoutElement);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// An element with zero width, such as a vertical line, offers no horizontal resizing; the
        /// same holds for height on the next line.
        /// </summary>
        public override bool SupportsHorizontalResizing => LayoutElement.BoundingBox.Width > 0;

        public override bool SupportsVerticalResizing => LayoutElement.BoundingBox.Height > 0;
        public override bool BringToFront() => MoveInZOrder(View.Layout.BringToFront);

        public override bool SendToBack() => MoveInZOrder(View.Layout.SendToBack);

        public override bool BringForward() => MoveInZOrder(View.Layout.BringForward);

        public override bool SendBackward() => MoveInZOrder(View.Layout.SendBackward);

        private bool MoveInZOrder(ZOrderMoverDelegate zOrderMover)
        {
            if (View.IsReadOnly)
                return false;

            // The start and end notifications bracket the move, refresh, save and undo reset. The
            // method returns false only for a read-only view.
            OnZOrderChangeStart();
            zOrderMover(LayoutElement);
            UpdateView();
            View.Layout.SaveChanges();
            LayoutElement.ResetUndoStack();
            OnZOrderChangeEnd();
            return true;
        }

        /// <summary>
        /// Matches the layout's z-order methods, each of which takes the single element to move.
        /// </summary>
        private delegate void ZOrderMoverDelegate(LayoutElement element);
    }
}
