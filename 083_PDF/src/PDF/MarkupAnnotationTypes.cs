namespace PDF
{
    /// <summary>
    /// A sticky-note comment: a markup annotation shown as an icon with its popup text.
    /// </summary>
    public partial class TextAnnotation : MarkupAnnotation
    {
        public unsafe TextAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }
    }

    /// <summary>
    /// A rectangle drawn over the page.
    /// </summary>
    public class SquareAnnotation : ShapeAnnotation
    {
        public unsafe SquareAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }
    }

    /// <summary>
    /// An ellipse drawn over the page.
    /// </summary>
    public class CircleAnnotation : ShapeAnnotation
    {
        public unsafe CircleAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }
    }

    /// <summary>
    /// Text marked by a highlight over its quadrilaterals.
    /// </summary>
    public class HighlightAnnotation : TextMarkupAnnotation
    {
        public unsafe HighlightAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }
    }

    /// <summary>
    /// Text marked by a line under its quadrilaterals.
    /// </summary>
    public class UnderlineAnnotation : TextMarkupAnnotation
    {
        public unsafe UnderlineAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }
    }

    /// <summary>
    /// Text marked by a line through its quadrilaterals.
    /// </summary>
    public class StrikeOutAnnotation : TextMarkupAnnotation
    {
        public unsafe StrikeOutAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }
    }
}
