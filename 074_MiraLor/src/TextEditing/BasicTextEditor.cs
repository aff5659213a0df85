/*
 * Base for editors that show rendered text in an Image and let the mouse start editing, place the
 * cursor and extend the selection. Subclasses supply DrawText, which is given the current image
 * and called whenever the view model reports a shape change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TextEditing {
  public abstract class BasicTextEditor : TextEditor {
    private Point DragStart;

    public BasicTextEditor() {
      // Placing MainView just before TextCursor in the child order draws the text beneath the
      // cursor; MainView already exists because field initializers run first.
      Children.Insert(Children.IndexOf(TextCursor), MainView);
      MouseDown += BasicTextEditor_MouseDown;
      MouseMove += BasicTextEditor_MouseMove;
      MouseUp += BasicTextEditor_MouseUp;
    }

    protected abstract ImageSource DrawText(ImageSource current);
    protected virtual void BasicTextEditor_MouseDown(object sender, MouseButtonEventArgs e) {
      if (EditorViewModel.CanEditText) {
        DragStart = Mouse.GetPosition(this);
        if (!EditorViewModel.IsEditingText) EditorViewModel.StartTextEditing(DragStart);
        // The press point and the click count from the window are passed on together.
        EditorViewModel.PositionCursor(DragStart, MiraLor.MSWindow.GetClickCountForElement(this, e));
        CaptureMouse();
      }
    }

    protected virtual void BasicTextEditor_MouseMove(object sender, MouseEventArgs e) {
      // A move that returns to the exact press point does not extend the selection.
      if (EditorViewModel.IsEditingText && Mouse.LeftButton == MouseButtonState.Pressed && Mouse.GetPosition(this) != DragStart) {
        EditorViewModel.ExtendSelection(ModelPoint);
      }
    }

    protected virtual void BasicTextEditor_MouseUp(object sender, MouseButtonEventArgs e) {
      EditorViewModel.StopSelection();
      ReleaseMouseCapture();
    }

    protected override void EditorViewModelChanged() {
      base.EditorViewModelChanged();
      EditorViewModel.ShapeChanged += Redraw;
    }

    protected void Redraw(object sender, EventArgs e) {
      MainView.Source = DrawText(MainView.Source);
    }

    private Image MainView = new Image();
  }
}
