/*
 * Holds a single shared offset of 16 used for comment views.
 */
using System.Windows;

namespace Spreadsheet.Utils
{
    public static class Constants
    {
        public static double CommentViewOffset = 16;
    }
}
