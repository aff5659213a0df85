using PDF;

namespace PDF.Controls
{
    /// <summary>
    /// Provides extension methods for PDF.Core types including ObjectId, Matrix, Rect, Page,
    /// PageLayoutRoot and VariableTextBlock.
    /// These extensions provide convenient methods for common operations on Core objects,
    /// such as point transformations and geometric calculations.
    /// </summary>
    public static class CoreExtensions
    {
        /// <summary>
        /// Determines whether this ObjectId represents a valid object (non-zero).
        /// </summary>
        /// <param name="objectId">The ObjectId to validate.</param>
        /// <returns>True if the ObjectId's ObjectNumber is not zero; otherwise, false.</returns>
        public static bool IsValid(this ObjectId objectId)
        {
            // An object number of zero is treated as "no object".
            return objectId.mObject != 0;
        }

        /// <summary>
        /// Inverts this matrix in place.
        /// </summary>
        /// <param name="matrix">The matrix to invert (modified in place).</param>
        /// <returns>True if inversion succeeded; false if it failed.</returns>
        public static bool Invert(this ref Matrix matrix)
        {
            // Any exception from Math.Invert, such as for a singular matrix, leaves the matrix
            // unchanged and returns false.
            try
            {
                Matrix invertedMatrix = Math.Invert(matrix);
                matrix = invertedMatrix;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether this matrix is the identity matrix.
        /// </summary>
        /// <param name="matrix">The matrix to check.</param>
        /// <returns>True if this matrix is the identity matrix; otherwise, false.</returns>
        public static bool IsIdentity(this Matrix matrix)
        {
            // Exact comparison, so a matrix that differs only by rounding is not treated as
            // identity.
            return matrix.ScaleX == 1 && matrix.ShearY == 0 && matrix.ShearX == 0 && matrix.ScaleY == 1 && matrix.TranslateX == 0 && matrix.TranslateY == 0;
        }

        /// <summary>
        /// Applies this matrix to the specified point.
        /// </summary>
        /// <param name="m">The transformation matrix.</param>
        /// <param name="pt">The point to transform.</param>
        /// <returns>The transformed point.</returns>
        public static Point ConvertPoint(this Matrix m, Point pt)
        {
            // Includes translation E and F, unlike ConvertVector.
            return Math.Multiply(pt, m);
        }

        /// <summary>
        /// Applies this matrix to the specified vector.
        /// </summary>
        /// <param name="m">The transformation matrix.</param>
        /// <param name="pt">The vector to transform.</param>
        /// <returns>The transformed vector.</returns>
        public static Point ConvertVector(this Matrix m, Point pt)
        {
            // Vectors are direction or offset values, so they are transformed without adding
            // translation.
            return Math.TransformVector(pt, m);
        }

        /// <summary>
        /// Gets the left edge (minimum X) of this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>The minimum X coordinate.</returns>
        public static double Left(this Rect rect)
        {
            // Point1 and Point2 may be any two opposite corners, so edges come from Min and Max,
            // not a fixed point.
            return System.Math.Min(rect.Point1.X, rect.Point2.X);
        }

        /// <summary>
        /// Gets the right edge (maximum X) of this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>The maximum X coordinate.</returns>
        public static double Right(this Rect rect)
        {
            return System.Math.Max(rect.Point1.X, rect.Point2.X);
        }

        /// <summary>
        /// Gets the top edge (maximum Y) of this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>The maximum Y coordinate.</returns>
        public static double Top(this Rect rect)
        {
            // Top is the larger Y because the Y axis points upward here.
            return System.Math.Max(rect.Point1.Y, rect.Point2.Y);
        }

        /// <summary>
        /// Gets the bottom edge (minimum Y) of this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>The minimum Y coordinate.</returns>
        public static double Bottom(this Rect rect)
        {
            return System.Math.Min(rect.Point1.Y, rect.Point2.Y);
        }

        /// <summary>
        /// Gets the upper-right corner of this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>The point representing the upper-right corner.</returns>
        public static Point UpperRight(this Rect rect)
        {
            return new Point(Right(rect), Top(rect));
        }

        /// <summary>
        /// Gets the lower-left corner of this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>The point representing the lower-left corner.</returns>
        public static Point LowerLeft(this Rect rect)
        {
            return new Point(Left(rect), Bottom(rect));
        }

        /// <summary>
        /// Gets the width of this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>The absolute width of the rectangle.</returns>
        public static double Width(this Rect rect)
        {
            // Abs keeps the width positive whichever corner is stored first.
            return System.Math.Abs(rect.Point2.X - rect.Point1.X);
        }

        /// <summary>
        /// Gets the height of this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>The absolute height of the rectangle.</returns>
        public static double Height(this Rect rect)
        {
            return System.Math.Abs(rect.Point2.Y - rect.Point1.Y);
        }

        /// <summary>
        /// Expands this rectangle to include the specified point if the point is outside.
        /// </summary>
        /// <param name="rect">The rectangle to expand (modified in place).</param>
        /// <param name="point">The point that the rectangle should contain.</param>
        public static void ExpandToContainPoint(this ref Rect rect, Point point)
        {
            // The Rect is returned as a new value, so ref is needed for the caller's copy to
            // change.
            rect = Math.ExpandRectToIncludePoint(rect, point);
        }

        /// <summary>
        /// Determines whether this rectangle contains the specified point.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <param name="point">The point to check.</param>
        /// <returns>True if the point is in the rectangle; otherwise, false.</returns>
        public static bool Contains(this Rect rect, Point point)
        {
            return Math.IsPointInRect(point, rect);
        }

        /// <summary>
        /// Calculates the distance from the specified point to this rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <param name="point">The reference point.</param>
        /// <returns>A vector representing the distance to the rectangle.</returns>
        public static Point VectorDistanceFromPoint(this Rect rect, Point point)
        {
            return Math.VectorDistanceFromPoint(rect, point);
        }

        /// <summary>
        /// Gets the text content of this page.
        /// </summary>
        /// <param name="page">The page to extract text from.</param>
        /// <returns>A PageRichText object containing the page's text content.</returns>
        public static PageRichText GetText(this Page page)
        {
            // Passes false as the fixed second argument of Page.GetText.
            return page.GetText(false);
        }

        /// <summary>
        /// Saves changes made to this layout.
        /// </summary>
        /// <param name="layout">The layout with pending changes.</param>
        public static void SaveChanges(this PageLayoutRoot layout)
        {
            layout.SaveChanges(true);
        }

        /// <summary>
        /// Gets the layout of this page.
        /// </summary>
        /// <param name="page">The page whose layout to retrieve.</param>
        /// <returns>The layout root of the page.</returns>
        public static PageLayoutRoot GetLayout(this Page page)
        {
            return page.GetLayout(false);
        }

        /// <summary>
        /// Replaces text in this block at the specified offset.
        /// </summary>
        /// <param name="block">The variable text block to modify.</param>
        /// <param name="offset">The character offset to start replacing.</param>
        /// <param name="length">The number of characters to replace.</param>
        /// <param name="text">The replacement text.</param>
        /// <returns>The result of the block's replace operation.</returns>
        public static int Replace(this VariableTextBlock block, int offset, int length, string text)
        {
            return block.Replace(offset, length, text, false);
        }

        /// <summary>
        /// Formats text in this block at the specified range.
        /// </summary>
        /// <param name="block">The variable text block to format.</param>
        /// <param name="offset">The character offset to start formatting.</param>
        /// <param name="length">The number of characters to format.</param>
        /// <param name="style">The style to apply to the text.</param>
        public static void Format(this VariableTextBlock block, int offset, int length, RichTextStyle style)
        {
            // Unlike Replace, which passes false, this passes true as the final argument.
            block.Format(offset, length, style, true);
        }
    }
}
