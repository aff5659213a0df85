/*
 * Turns PathBuilder drawing callbacks into a WPF path markup string: each call appends a command
 * letter and its points to PathMarkup.
 */
using System.Globalization;
using DocumentLibrary;

namespace MiraLor.Utils
{
    class BuildWPFPath : PathBuilder
    {
        /// <summary>
        /// Fixes "." as the decimal separator, so culture settings cannot produce a decimal comma
        /// that would clash with the comma between coordinates.
        /// </summary>
        private static readonly NumberFormatInfo NUMBER_FORMAT = new NumberFormatInfo() { NumberDecimalSeparator = "." };

        /// <summary>
        /// Starts as null; concatenating onto null yields the appended text, so MoveToPoint(0,0),
        /// AddLineToPoint(10,5), then CloseSubpath gives "M 0,0 L 10,5 Z ".
        /// </summary>
        public string PathMarkup { get; private set; }

        public override void MoveToPoint(float x, float y)
        {
            PathMarkup = PathMarkup + "M " + Pair(x, y) + " ";
        }

        public override void AddLineToPoint(float x, float y)
        {
            PathMarkup = PathMarkup + "L " + Pair(x, y) + " ";
        }

        public override void AddQuadCurveToPoint(float x1, float y1, float x2, float y2)
        {
            PathMarkup += $"Q {Pair(x1, y1)} {Pair(x2, y2)} ";
        }

        public override void AddCurveToPoint(float x1, float y1, float x2, float y2, float x3, float y3)
        {
            PathMarkup += $"C {Pair(x1, y1)} {Pair(x2, y2)} {Pair(x3, y3)} ";
        }

        public override void CloseSubpath()
        {
            PathMarkup += "Z ";
        }

        /// <summary>
        /// Formats a point as "x,y", for example (1.5, 2) gives "1.5,2".
        /// </summary>
        static string Pair(float x, float y)
        {
            return x.ToString(NUMBER_FORMAT) + "," + y.ToString(NUMBER_FORMAT);
        }

        public override void FillType(DocumentLibraryPath.FillType fillType)
        {
        }
    }
}
