using PDF;
using System.Windows;

namespace PDF.Controls.Annotations
{
  /// <summary>
  /// Declares a delegate to configure an Annotation
  /// </summary>
  /// <param name="document">The Document presenting the Annotation after configuring it</param>
  /// <param name="annotation">The Annotation to configure.</param>
  public delegate void ConfigureAnnotation(Document document, Annotation annotation);

  /// <summary>
  /// Declares a delegate to configure an Annotation of type T.
  /// </summary>
  /// <typeparam name="T">The Annotation type to set in the delegate.</typeparam>
  /// <param name="document">The Document presenting the Annotation after configuring it.</param>
  /// <param name="annotation">The Annotation to configure.</param>
  public delegate void ConfigureAnnotation<T>(Document document, T annotation) where T : Annotation;

  /// <summary>
  /// Bit values meant to be combined, even though the enum is not marked with the Flags attribute.
  /// </summary>
  public enum DraggingFlags
  {
    Empty = 0,
    ResizeTop = 0x01,
    ResizeBottom = 0x02,
    ResizeLeft = 0x04,
    ResizeRight = 0x08,
    /// <summary>
    /// Move is 0x0F, all four resize edges together. Moving the whole shape means shifting every
    /// edge.
    /// </summary>
    Move = 0x01 + 0x02 + 0x04 + 0x08,
    MovePoint1 = 0x010,
    MovePoint2 = 0x020,
    /// <summary>
    /// MoveLine is 0x330, made of MovePoint1 to MovePoint4. It skips InsertPoints (0x40) and
    /// KeepAspectRatio (0x80), and it has to use literals because MovePoint3 and MovePoint4 are
    /// declared later.
    /// </summary>
    MoveLine = 0x010 + 0x020 + 0x0100 + 0x200,
    InsertPoints = 0x040,
    /// <summary>
    /// A modifier that keeps the width to height ratio, meant to be combined with the resize bits.
    /// </summary>
    KeepAspectRatio = 0x080,
    MovePoint3 = 0x0100,
    MovePoint4 = 0x0200,
    ResizeT = ResizeTop,
    ResizeB = ResizeBottom,
    ResizeL = ResizeLeft,
    ResizeR = ResizeRight,
    ResizeTopLeft = ResizeTop | ResizeLeft,
    ResizeTopRight = ResizeTop | ResizeRight,
    ResizeBottomLeft = ResizeBottom | ResizeLeft,
    ResizeBottomRight = ResizeBottom | ResizeRight,
    /// <summary>
    /// The flags that reshape an annotation by one of its points rather than move it whole (a whole
    /// move sets the four edge bits together).
    /// </summary>
    AllResizeFlags = MovePoint1 | MovePoint2 | MovePoint3 | MovePoint4,
  }
}
