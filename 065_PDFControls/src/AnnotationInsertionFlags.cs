namespace PDF.Controls
{
  /// <summary>
  /// Values are separate bits, so they can be combined.
  /// </summary>
  public enum AnnotationInsertionFlags
  {
    /// <summary>
    /// No options set.
    /// </summary>
    Empty = 0,
    JustOne = 1,
    EmbedInPage = 2,
    /// <summary>
    /// Allow inserted annotation to overlap with existing annotation
    /// </summary>
    OverlapExistingAnnotations = 4,
    PersistentContextMenu = 8,
    InteractiveEditor = 16
  }

  public enum AnnotationsMode
  {
    Annotate,
    EditForm,
    None
  }

  /// <summary>
  /// Decides what pointer input does on a page; only one mode is active at a time.
  /// </summary>
  public enum DocumentViewInteractionMode
  {
    Scroll, //  empty mouse and touch pointer action
    SelectText, // pointer events select text
    EditContent, // pointer events edit existing content
    EditText, // pointer events add textfrag
    EditImages, // pointer events add image
    EditPaths, // pointer events add path
    EditForm, // pointer events form edit text/dimensions
    EditForbidden, // pointer events not allowed for editing
  }

}
