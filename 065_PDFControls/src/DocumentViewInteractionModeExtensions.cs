namespace PDF.Controls
{
  /// <summary>
  /// The kinds of DocumentViewInteractionMode: the view modes (scroll, select text), the edit modes that a window
  /// keeps as its preferred edit mode (edit content, edit forms) and the one-shot insertions of text, images and
  /// paths, which end in the preferred edit mode.
  /// </summary>
  public static class DocumentViewInteractionModeExtensions
  {
    public static bool IsView(this DocumentViewInteractionMode mode)
    {
      return mode == DocumentViewInteractionMode.Scroll || mode == DocumentViewInteractionMode.SelectText;
    }

    public static bool IsEdit(this DocumentViewInteractionMode mode)
    {
      return mode.IsEditThatCanBePreferred() || mode.IsEditThatCannotBePreferred();
    }

    public static bool IsEditThatCanBePreferred(this DocumentViewInteractionMode mode)
    {
      return mode == DocumentViewInteractionMode.EditContent || mode == DocumentViewInteractionMode.EditForm;
    }

    public static bool IsEditThatCannotBePreferred(this DocumentViewInteractionMode mode)
    {
      return mode == DocumentViewInteractionMode.EditText || mode == DocumentViewInteractionMode.EditImages
        || mode == DocumentViewInteractionMode.EditPaths;
    }
  }
}
