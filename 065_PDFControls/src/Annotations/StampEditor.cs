/*
 * An editor for a stamp annotation. It writes a WPF Drawing into a form XObject, makes that the
 * stamp's appearance stream, and can resize the annotation around its center. The resizing
 * overloads always set the drawing first and then the size.
 */
using System.Windows;
using PDF;
using System.Windows.Media;
using PDF.Controls.Packaging;

namespace PDF.Controls.Annotations {
  public class StampEditor : MarkupAnnotationView {
    PDF.StampAnnotation StampAnnotation => Annotation as PDF.StampAnnotation;

    public string StampName {
      get => StampAnnotation.Name;
      set {
        // An unchanged name returns early, so the view is not redrawn.
        if (value == StampAnnotation.Name) 
          return;
        StampAnnotation.Name = value;
        InvalidateContent();
      }
    }

    /// <summary>
    /// This starts invalid. Each SetDrawing passes it to the writer and then replaces it with the
    /// id that Commit returns.
    /// </summary>
    ObjectId AppearanceStreamId = PDF.ObjectId.InvalidObjectId;

    public void SetDrawing(Drawing drawing) {
      SetDrawing(drawing, null, null);
    }

    public void SetDrawing(Drawing drawing, double scale) {
      SetDrawing(drawing, null, null);
      SetAnnotationSize(drawing, scale);

    }
    public void SetDrawing(Drawing drawing, string? productName, PDF.Dictionary? privateData, double scale) {
      SetDrawing(drawing, productName, privateData);
      SetAnnotationSize(drawing, scale);
    }

    public void SetDrawing(Drawing drawing, string? productName, PDF.Dictionary? privateData, double width, double height) {
      SetDrawing(drawing, productName, privateData);
      SetAnnotationSize(width, height);
    }
    public void SetDrawing(Drawing drawing, string? productName, PDF.Dictionary? privateData) {
      var writer = new PDF.Controls.Packaging.PdfFormXObjectWriter(PagePresentationView.Page.Document);
      writer.Drawing = drawing;
      writer.Id = AppearanceStreamId;
      if (privateData != null)
        writer.SetPieceInfo(productName, privateData);
      // These matrices turn the drawing for pages rotated 90, 180 or 270 degrees. Any other
      // rotation value sets no matrix.
      switch (PagePresentationView.Page.Rotation) {
        case 90: writer.Matrix = new PDF.Matrix(0, 1, -1, 0, 0, 0); break;
        case 180: writer.Matrix = new PDF.Matrix(-1, 0, 0, -1, 0, 0); break;
        case 270: writer.Matrix = new PDF.Matrix(0, -1, 1, 0, 0, 0); break;
        case 0: break;
      }
      AppearanceStreamId = writer.Commit();
      StampAnnotation.SetAppearanceStream(AppearanceStreamId);
    }


    /// <summary>
    /// The drawing's bounds are scaled. For example, 100x40 at scale 0.5 gives a 50x20 annotation.
    /// </summary>
    void SetAnnotationSize(Drawing drawing, double scale) {
      var size = drawing.Bounds.Size;
      size.Width *= scale;
      size.Height *= scale;
      SetAnnotationSize(size.Width, size.Height);
    }

    /// <summary>
    /// The new size keeps the old center. For example, X=0 and Width=200 resized to 50 gives X=75.
    /// </summary>
    private void SetAnnotationSize(double width, double height) {
      var bbox = PagePresentationView.GetAnnotationRect(Annotation);
      bbox.X += (bbox.Width - width) / 2;
      bbox.Y += (bbox.Height - height) / 2;
      bbox.Size = new System.Windows.Size(width, height);
      PagePresentationView.SetAnnotationRect(this, bbox);
    }

  }
}
