using PDF;

namespace PDF.Controls.Events
{
  /// <summary>
  /// This holds event data being passed from the PDFControl to hosting applications.
  /// </summary>
  public class AnnotationEventArgs : PageEventArgs
  {
    /// <summary>
    /// This constructs our event args.
    /// </summary>
    /// <param name="pageNumber">The page number for this event.</param>
    /// <param name="annotation">The annotation that is being passed as part of the event data.</param>
    public AnnotationEventArgs(int pageNumber, Annotation annotation) 
      : base(pageNumber, null)
    {
      // Only the annotation's Id is kept, not the object, so handlers cannot reach the annotation
      // through these args; a null annotation throws here before the event is raised.
      AnnotationId = annotation.Id;
    }

    /// <summary>
    /// This constructs our event args.
    /// </summary>
    /// <param name="pageNumber">The page number for this event.</param>
    /// <param name="id">The annotation's id that is being passed as part of the event data.</param>
    public AnnotationEventArgs(int pageNumber, ObjectId id)
      : base(pageNumber, null)
    {
      // The id is stored as given, so callers holding only an ObjectId get the same event data.
      AnnotationId = id;
    }

    /// <summary>
    /// This is the id of the annotation that is being passed to the hosting application.
    /// </summary>
    public ObjectId AnnotationId { get; internal set; }
  }
}
