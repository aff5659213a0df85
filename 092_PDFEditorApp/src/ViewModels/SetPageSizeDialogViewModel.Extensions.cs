using PDF;

namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// Rect helpers for the page size dialog, in PDF points.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Returns the width and height as they appear for the given page rotation
        /// </summary>
        public static (double Width, double Height) GetWidthAndHeight(this Rect rect, int pageRotation = 0)
        {
            switch (pageRotation)
            {
                case 90:
                case 270:
                    return (rect.Height, rect.Width);
                default:
                    return (rect.Width, rect.Height);
            }
        }

        /// Get the transform matrix, given the new mediabox size.
        public static Matrix GetOldToNewMediaBoxTransformMatrix(this Rect newMediaBox, Rect oldMediaBox)
        {
            // 1. Transform oldMediaBox to the origin.
            // 2. Augment content by constant that will fit oldMediaBox in newMediaBox.
            // 3. Transform oldMediaBox into newMediaBox (and center content).

            double augmentationMultiplier = newMediaBox.Width / oldMediaBox.Width;
            // Uses the smaller of the two scale factors so the whole old box fits inside the new
            // one while keeping its aspect ratio.
            if (newMediaBox.Height < augmentationMultiplier * oldMediaBox.Height) // Fit height
            {
                augmentationMultiplier = newMediaBox.Height / oldMediaBox.Height;
            }

            // Moves to the origin, scales uniformly, then moves to the new box with the leftover
            // space split evenly. For a 612x792 box into 1224x792 the scale is 1 and the x shift
            // is 306.
            return Matrix.Identity * new Matrix(1, 0, 0, 1, -oldMediaBox.Left, -oldMediaBox.Bottom) * new Matrix(augmentationMultiplier, 0, 0, augmentationMultiplier, 0, 0) * new Matrix(1, 0, 0, 1, newMediaBox.Left + (newMediaBox.Width - oldMediaBox.Width * augmentationMultiplier) / 2, newMediaBox.Bottom + (newMediaBox.Height - oldMediaBox.Height * augmentationMultiplier) / 2);
        }
    }
}
