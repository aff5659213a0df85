/*
 * Base element carrying a thumb's type and index. The extensions classify a thumb by index: 0 to 3
 * are paragraph items and any other value, including negatives, is a section item.
 */
using System.Windows;

namespace WordApp
{
    public class ThumbObject : FrameworkElement
    {
        public int type = 0;
        public int index = 0;

        public ThumbObject()
        {
        }
    }

    public static class ThumbItemExtensions
    {
        public static bool IsParagraphItem(this ThumbObject thumbObject)
        {
            return thumbObject.index == 0
                   || thumbObject.index == 1
                   || thumbObject.index == 2
                   || thumbObject.index == 3;
        }

        public static bool IsSectionItem(this ThumbObject thumbObject)
        {
            return !thumbObject.IsParagraphItem();
        }
    }
}
