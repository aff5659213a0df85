/*
 * Holds a multi-selection of annotations on one page and lets the user move, delete, lock or
 * unlock them as a unit. Toggle adds or removes an annotation, recomputes the union bounding box,
 * places the control on the Canvas there, and records that origin in RenderLeft/RenderTop. Mouse
 * drags through AnnotationsGroupBBoxEditor and arrow keys only shift the control's Canvas
 * position. SaveAnnotationPositions then applies the difference between that position and the
 * recorded origin to every member, serializes them, pushes a document state and resets the origin.
 * Hit testing and rendering both work from the members' rectangles.
 */
namespace PDF.Controls.Annotations;

using PDF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Matrix = System.Windows.Media.Matrix;

public class AnnotationsGroupEditor : AnnotationEditor
{
    /// <summary>
    /// The set is ordered by Annotation.CompareTo through AnnotationComparer, so every loop visits
    /// members in that order, and an annotation comparing equal to a member counts as already
    /// present.
    /// </summary>
    private SortedSet<Annotation> _Annotations = new SortedSet<Annotation>(new AnnotationComparer());

    private sealed class AnnotationComparer : IComparer<Annotation>
    {
        public int Compare(Annotation x, Annotation y)
        {
            if (x == y)
                return 0; // Then from the same reference :-)
            // Nulls sort after any non-null annotation; two nulls are equal through the reference
            // check above.
            if (x == null)
                return 1; // y wins
            if (y == null)
                return -1; // x wins
            return x.CompareTo(y);
        }
    }

    public AnnotationsGroupEditor()
    {
        Cursor = Cursors.SizeAll;
    }

    /// <summary>
    /// Gets or sets a value for the extension of the variable text box in user space for detecting moves over.
    /// Normally, the hit testing is always inside the text, but we want an extension when moving variable text.
    /// </summary>
    public double VariableTextExtend { get; set; } = 10;

    protected override void OnStartEditing()
    {
    }

    protected override void OnStopEditing()
    {
        // Ending an edit empties the group; size and RenderLeft/RenderTop keep their last values.
        _Annotations.Clear();
    }

    public void Toggle(Annotation annotation)
    {
        if (_Annotations.Contains(annotation))
        {
            _Annotations.Remove(annotation);
        }
        else
        {
            _Annotations.Add(annotation);
        }
        // The bounding box is the union of every member's rectangle: members at (10,10,20,20) and
        // (40,5,10,10) give (10,5,40,25).
        var enu = this._Annotations.GetEnumerator();
        if (!enu.MoveNext())
        {
            // An empty group collapses to zero size but keeps its last Canvas position.
            this.Width = 0;
            this.Height = 0;
        }
        else
        {
            Rect rect = this.PagePresentationView.GetAnnotationRect(enu.Current);
            while (enu.MoveNext())
            {
                rect.Union(this.PagePresentationView.GetAnnotationRect(enu.Current));
            }

            this.Width = rect.Width;
            this.Height = rect.Height;
            // RenderLeft/RenderTop record where the box was laid out; rendering and
            // SaveAnnotationPositions measure against this origin.
            RenderTop = rect.Top;
            RenderLeft = rect.Left;
            Canvas.SetTop(this, rect.Top);
            Canvas.SetLeft(this, rect.Left);
        }

        InvalidateVisual();
    }

    public IReadOnlyCollection<Annotation> Annotations => this._Annotations;

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);
        if (this.Border is not null)
        {
            foreach (var a in _Annotations)
            {
                var rect = this.PagePresentationView.GetAnnotationRect(a);
                // Member rectangles are in presentation-view coordinates, so the recorded origin
                // is subtracted to draw them relative to this control; after an unsaved move they
                // are drawn shifted along with the control.
                this.Border.Draw(drawingContext, this.ContainsFocus, new Rect(rect.X - RenderLeft, rect.Y - RenderTop, rect.Width, rect.Height));
            }
        }
    }

    protected override void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        var Document = Page.Document;
        // Delete is refused if the document forbids annotation deletion, if any member is a widget
        // while form deletion is forbidden, or if any member is locked.
        if (!Document.HasPermissions(Permissions.AnnotationsDelete))
        {
            e.CanExecute = false;
            return;
        }
        foreach (var a in this._Annotations)
        {
            if (a is WidgetAnnotation && !Document.HasPermissions(Permissions.FormDelete))
            {
                e.CanExecute = false;
                return;
            }
            if (a.IsLocked)
            {
                e.CanExecute = false;
                return;
            }
        }
        e.CanExecute = true;
    }
    protected override void OnDelete(object sender, ExecutedRoutedEventArgs e)
    {
        foreach (var a in this._Annotations)
        {
            // Each member's view is deleted in turn, then the page is serialized and a single
            // document state is pushed for the whole group.
            var dv = this.PagePresentationView.GetAnnotationView(a);
            this.PagePresentationView.DeleteAnnotation(dv);
        }
        this.PagePresentationView.Page.Serialize();
        this.PagePresentationView.Page.Document.PushState();
        this.PagePresentationView.DocumentView!.Focus();
    }

    internal void MoveTo(double left, double top)
    {
        // Only the control moves; annotations keep their stored positions until
        // SaveAnnotationPositions.
        Canvas.SetLeft(this, left);
        Canvas.SetTop(this, top);
    }

    public double Left => Canvas.GetLeft(this);
    public double Top => Canvas.GetTop(this);

    internal void SaveAnnotationPositions()
    {
        // The offset is the Canvas position minus the recorded origin: laid out at left 100 and
        // dragged to 130 gives dx = 30.
        double dx = Left - RenderLeft;
        double dy = Top - RenderTop;
        foreach(var a in this._Annotations)
        {
            // Line annotations are moved by converting each endpoint to device space, shifting it,
            // and converting it back to user space.
            if (a is LineAnnotation line)
            {
                var pt = this.PagePresentationView.DevicePoint(line.Point1);
                pt.X += dx;
                pt.Y += dy;
                line.Point1 = this.PagePresentationView.UserPoint(pt);
                pt = this.PagePresentationView.DevicePoint(line.Point2);
                pt.X += dx;
                pt.Y += dy;
                line.Point2 = this.PagePresentationView.UserPoint(pt);
            }
            else
            {
                var rect = this.PagePresentationView.GetAnnotationRect(a);
                // A pure translation matrix shifts the rectangle by (dx, dy) without scaling.
                rect.Transform(new Matrix(1, 0, 0, 1, dx, dy));
                this.PagePresentationView.SetAnnotationRect(this.PagePresentationView.GetAnnotationView(a), rect);
            }
            a.Serialize();
        }
        Page.Document.PushState();
        // Resetting the origin makes the next save measure from here, so saving twice without a
        // move adds no offset.
        RenderLeft = Left;
        RenderTop = Top;
    }

    /// <summary>
    /// Any redaction, text-markup or locked member blocks moving the whole group; an empty group
    /// can move.
    /// </summary>
    public bool CanMove()
    {
        foreach(var a in this._Annotations)
        {
            if (a is RedactAnnotation)
            {
                return false;
            }
            if (a is TextMarkupAnnotation)
            {
                return false;
            }

            if (a.IsLocked)
            {
                return false;
            }
        }
        return true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        double dx = 0;
        double dy = 0;
        // Each arrow key moves by one step from PageEditorView.GetMovedDelta; other keys go to the
        // base handler.
        switch (e.Key)
        {
            case Key.Down:
                dy += PageEditorView.GetMovedDelta();
                break;
            case Key.Up:
                dy -= PageEditorView.GetMovedDelta();
                break;
            case Key.Left:
                dx -= PageEditorView.GetMovedDelta();
                break;
            case Key.Right:
                dx += PageEditorView.GetMovedDelta();
                break;
            default:
                base.OnKeyDown(e);
                return;
        }
        // When the group cannot move, the arrow key also goes to the base handler instead of being
        // consumed.
        if (!this.CanMove())
        {
            base.OnKeyDown(e);
            return;
        }
        MoveTo(Left + dx, Top + dy);
        e.Handled = true;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);
        switch (e.Key)
        {
            case Key.Down:
            case Key.Up:
            case Key.Left:
            case Key.Right:
                // Positions are committed when an arrow key is released, so a held key only moves
                // the control until release.
                this.SaveAnnotationPositions();
                break;
        }
    }

    protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
    {
        // The hit point is mapped through screen space into presentation-view coordinates, so only
        // points over a member (or the ring around a free-text or widget member) hit this control.
        Point pt = this.PointToScreen(hitTestParameters.HitPoint);
        pt = this.PagePresentationView.PointFromScreen(pt);
        if (this.GetAnnotation(pt) is not null)
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        return null;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        var ann = this.GetAnnotation(e.GetPosition(this.PagePresentationView));
        // GetAnnotation returns only members, so this Control-click path can only remove an
        // annotation from the group.
        if (ann is not null && ((Keyboard.Modifiers & ModifierKeys.Control) != 0))
        {
            this.Toggle(ann);
            e.Handled = true;
            return;
        }
        base.OnMouseLeftButtonDown(e);
    }

    internal Annotation? GetAnnotation(Point point)
    {
        var userPoint = this.PagePresentationView.UserPoint(point);
        // The page's hit test, using the view's tolerance, picks the annotation under the point;
        // free-text hits are not accepted here.
        var annotation = Page.AnnotationAtPoint(userPoint.X, userPoint.Y, this.PagePresentationView.CalculateHitTolerance());
        if (annotation is not FreeTextAnnotation && this.Annotations.Contains(annotation))
        {
            return annotation;
        }
        foreach(var a in this.Annotations)
        {
            if (a is FreeTextAnnotation || a is WidgetAnnotation)
            {
                var rect = this.PagePresentationView.GetAnnotationRect(a);
                var inflatedRect = rect;
                inflatedRect.Inflate(VariableTextExtend, VariableTextExtend);
                // Free-text and widget members are hit only in a ring around them: with
                // VariableTextExtend 10, a 100x20 rectangle at (0,0) hits within
                // (-10,-10)-(110,30) but outside the rectangle itself.
                if (inflatedRect.Contains(point) && !rect.Contains(point))
                {
                    return a;
                }
            }
        }
        return null;
    }

    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseRightButtonDown(e);
        // Right-clicks are marked handled after the base handler runs.
        e.Handled = true;
        return;
    }

    /// <summary>
    /// Origin from the last Toggle layout or save, in the same Canvas coordinates as Left and Top.
    /// </summary>
    double RenderLeft, RenderTop;

    public void Lock()
    {
        // Each member gets the flag and is serialized, then one document state is pushed; a locked
        // member blocks moving and deleting.
        foreach (var a in this._Annotations)
        {
            a.IsLocked = true;
            a.Serialize();
        }

        Page.Document.PushState();
    }

    public void Unlock()
    {
        foreach (var a in this._Annotations)
        {
            a.IsLocked = false;
            a.Serialize();
        }

        Page.Document.PushState();
    }
}
