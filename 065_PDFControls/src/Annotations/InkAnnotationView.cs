using System.Windows;

namespace PDF.Controls.Annotations
{
    // The ink markup annotation.
    public class InkAnnotationView : MarkupAnnotationView
    {
        public InkAnnotationView()
        {
            // Create wider inset
            AnnotationInset = 10;
        }

        // The minimum size for the annotation specified by the border width
        public override Size MinAnnotationSize
        {
            get
            {
                // Without an annotation the width is 0, so the minimum size becomes 0 by 0.
                double borderWidth = Annotation?.BorderWidth ?? 0;
                // The minimum size is twice the border width, so both borders fit; a width of 3
                // gives 6 by 6.
                return new Size(borderWidth * 2, borderWidth * 2);
            }
        }
    }
}
