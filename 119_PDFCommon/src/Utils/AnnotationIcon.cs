/*
 * Plain data holder pairing an annotation name with its display name, icon, group and visibility
 * flag.
 */
using System.Windows.Media;

namespace PDFCommon.Utils
{
    public class AnnotationIcon
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public ImageSource Icon { get; set; }
        public string Group { get; set; }
        public bool IsVisible { get; set; }
    }
}
