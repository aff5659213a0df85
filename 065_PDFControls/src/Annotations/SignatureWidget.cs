/*
 * A view for a signature form field's widget. It exposes the field's signature and its signing
 * info, and it builds a layout root sized to the widget. Once a signature exists the widget is
 * enabled and no longer highlighted.
 */
using PDF;
using System.Windows;

namespace PDF.Controls.Annotations {
  public class SignatureWidget : WidgetView {
    public SignatureWidget()
      : base() {
    }

    public Signature? Signature => (Widget.Field as SignatureFormField).Signature;

    /// <summary>
    /// This returns null unless editing. The bounding box starts at the origin, and its width and
    /// height are swapped on pages turned 90 or 270 degrees. For example, a 200x50 rect on a page
    /// rotated 90 gives a 50x200 box.
    /// </summary>
    public FormLayoutRoot ?CreateLayout() {
      if (!IsEditing)
        return null;
      var root = PDF.FormLayoutRoot.Create(PagePresentationView.Page.Document);
      root.Matrix = PDF.Core.Math.RotationMatrix(PagePresentationView.Page.Rotation);
      var rect = PagePresentationView.Page.AnnotationRect(Annotation);
      root.BoundingBox = PagePresentationView.Page.Rotation % 180 == 0 ? new PDF.Rect(new PDF.Point(0, 0), new PDF.Point(rect.Width, rect.Height)) : new PDF.Rect(new PDF.Point(0, 0), new PDF.Point(rect.Height, rect.Width));
      return root;
    }
    public void SetAppearanceStream(PDF.ObjectId id) {
      Widget.SetAppearanceStream(id);
      InvalidateVisual();
    }
    /// <summary>
    /// A present signature forces the control on. A missing one leaves IsEnabled as it was.
    /// </summary>
    internal override void OnAnnotationChanged() {
      base.OnAnnotationChanged();
      if (Signature != null) 
        IsEnabled = true;
      InvalidateVisual();
    }

    public override bool IsHighlighted => base.IsHighlighted && Signature == null;

    public PDF.SigningInfo LoadSigningInfo() { return new PDF.SigningInfo(Widget.Field as SignatureFormField); }
  }
}
