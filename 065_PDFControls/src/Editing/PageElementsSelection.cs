/*
 * Keeps a multi-element selection on a page editor and one page-space bounding box around all of
 * it. Toggle adds or removes an element and then rebuilds the box. The rebuild maps each element's
 * four corners through that element's CTM and grows a rectangle to contain them. The box is
 * rebuilt again after each transform ends. Index accessors give callers each element with its own
 * box and CTM.
 */
using PDF;
using System.Collections.Generic;

namespace PDF.Controls.Editing
{
    internal class PageElementsSelection : PageElementEditor
    {
        public PageElementsSelection(PageEditorView view, SingleElementEditor editor) : this(view, editor.LayoutElement)
        {
        }

        public PageElementsSelection(PageEditorView view, LayoutElement element) : base(view, element)
        {
            // The combined box is built from corners that are already transformed, so the
            // selection itself needs no further mapping and uses the identity matrix.
            CTM = Math.IdentityMatrix;
        }

        public void Toggle(LayoutElement element)
        {
            // Toggling an element that is already selected removes it, so a second toggle on the
            // same element undoes the first.
            if (LayoutElements.Contains(element))
                LayoutElements.Remove(element);
            else
                LayoutElements.Add(element);

            UpdateBoundingBox();
        }

        void UpdateBoundingBox()
        {
            // With nothing selected the box becomes an empty Rect, and this early return also
            // skips the highlight refresh at the end.
            if (LayoutElements.Count == 0)
            {
                BoundingBox = new Rect();
                return;
            }

			var element = LayoutElements[0];
			var matrix = View.Layout.CalcCTM(LayoutElements[0]);
            var left = element.BoundingBox.LowerLeft().X;
            var bottom = element.BoundingBox.LowerLeft().Y;
            var right = element.BoundingBox.UpperRight().X;
            var top = element.BoundingBox.UpperRight().Y;

            // All four corners are mapped because under rotation any corner can become the extreme
            // one; for example, a 90 degree turn moves the lower-left corner to an upper corner of
            // the result.
            var boundary = new Rect(Math.Multiply(new Point(left, bottom), matrix), Math.Multiply(new Point(right, bottom), matrix));
            boundary.ExpandToContainPoint(Math.Multiply(new Point(left, top), matrix));
            boundary.ExpandToContainPoint(Math.Multiply(new Point(right, top), matrix));

            // The loop starts at 1 because element 0 has already seeded the rectangle.
            for (int i = 1; i < LayoutElements.Count; i++)
            {
                element = LayoutElements[i];
				matrix = View.Layout.CalcCTM(LayoutElements[i]);
                left = element.BoundingBox.LowerLeft().X;
                bottom = element.BoundingBox.LowerLeft().Y;
                right = element.BoundingBox.UpperRight().X;
                top = element.BoundingBox.UpperRight().Y;

                boundary.ExpandToContainPoint(Math.Multiply(new Point(left, bottom), matrix));
                boundary.ExpandToContainPoint(Math.Multiply(new Point(right, bottom), matrix));
                boundary.ExpandToContainPoint(Math.Multiply(new Point(left, top), matrix));
                boundary.ExpandToContainPoint(Math.Multiply(new Point(right, top), matrix));
            }

            BoundingBox = boundary;
            View.UpdateSelectedElementHighlight(PageElementDragHandler.DragMode.None);
        }

        internal override void OnTransformEnd()
        {
            base.OnTransformEnd();
            // The selected elements may have moved, so the union box is rebuilt once the base
            // transform handling has finished.
            UpdateBoundingBox();
        }

        public override bool IsElementMovableInsideItsBoundingBox => false;

        public int ElementsCount => LayoutElements.Count;

        /// <summary>
        /// The box is returned in the element's own space, and the caller applies ctm to place it
        /// on the page.
        /// </summary>
        public Rect GetElementBoundingBox(int index, out Matrix ctm)
        {
            var element = LayoutElements[index];
            ctm = View.Layout.CalcCTM(element);
            return element.BoundingBox;
        }

        internal LayoutElement GetElement(int index)
        {
            return LayoutElements[index];
        }
    }
}
