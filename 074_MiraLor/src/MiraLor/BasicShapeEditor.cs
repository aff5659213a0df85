/*
 * Lets the user select and drag shapes with the mouse. A press records DragStart and asks for
 * touched shapes. Movement selects shapes or moves the selection once the pointer has shifted in
 * model space. Release finishes a group click, removes an empty selection or commits the move. A
 * non-null DragStart marks a drag in progress between press and release, and redrawing follows
 * view-model change events.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace MiraLor {
  public class BasicShapeEditor : TextEditing.ShapeEditor {
    public BasicShapeEditor() {
      this.Background = Brushes.Transparent;// This is needed to enable hit tests over transparent areas
      HorizontalAlignment = HorizontalAlignment.Stretch;
      VerticalAlignment = VerticalAlignment.Stretch;
      MouseLeftButtonDown += OnMouseDown;
      MouseMove += OnMouseMove;
      MouseLeftButtonUp += OnMouseUp;
    }
    protected override void EditorViewModelChanged() {
      base.EditorViewModelChanged();
      EditorViewModel.ShapeSelectionChanged += ViewModel_ShapeSelectionChanged;
      EditorViewModel.ShapeChanged += delegate { Draw(); };
    }

    public void OnMouseDown(object sender, MouseButtonEventArgs e) {
      DragStart = UIPoint;
      AddShapeSelection(ShapeResponse.TOUCHED);
      if (!EditorViewModel.IsEditingText) Focus();
      // Capture keeps move and release events arriving when the pointer leaves the control, so
      // OnMouseUp still clears DragStart.
      CaptureMouse();
    }

    private void OnMouseMove(object sender, MouseEventArgs e) {
      if (DragStart != null) {
        var dp = OffsetInModel;
        if (dp.X != 0 || dp.Y != 0) {
          if (!EditorViewModel.HasSelectedShape) DoShapeSelection();
          else if (!EditorViewModel.IsEditingText) {
            // The change is begun only on the first shifting move of a drag; later moves just
            // shift the shape, and OnMouseUp commits it.
            if (!EditorViewModel.IsPerformingChanges) BeginChangingShape();
            EditorViewModel.ChangeSelectedShapePosition(dp);
          }
        }
      }
      // Runs on every move, dragging or not; text over a shape shows the text cursor.
      Cursor = EditorViewModel.IsOverText(ModelPoint) ? Cursors.IBeam : EditorViewModel.SheetHitShape(ModelPoint) != null ? Cursors.SizeAll : Cursors.Arrow;
    }

    private void OnMouseUp(object sender, MouseButtonEventArgs e) {
      if (DragStart != null) {
        // A group click that ends on the exact press point repeats the hit test at the release
        // point, honouring MultiSelection.
        if (ClickOnShapeGroup && DragStart.Value.X == UIPoint.X && DragStart.Value.Y == UIPoint.Y)
          EditorViewModel.SheetHit(ModelPoint, ShapeResponse.TOUCHED, MultiSelection);
        else if (!EditorViewModel.HasSelectedShape) RemoveShapeSelection();
        else if (EditorViewModel.IsPerformingChanges && !EditorViewModel.IsEditingText) CommitChangingShape();
      }
      TouchUIPoint = null;
      DragStart = null;
      ReleaseMouseCapture();
    }

    protected override void Draw() {
      if (EditorViewModel.HasSelectedShape) {
        HoverShape.Source = EditorViewModel.DrawSelectedShapes(RenderSize, UIToModel.TransformBounds(new Rect(new Point(0,0), RenderSize)), HoverShape.Source);
        DrawSelections();
      }
    }

    /// <summary>
    /// UI and model coordinates coincide here, so the bounds passed to DrawSelectedShapes equal the
    /// render area.
    /// </summary>
    public override GeneralTransform UIToModel { get { return Transform.Identity; } }
  }
}
