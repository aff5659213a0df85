/*
 * Builds a PDF content stream as text: each method appends one operator with its operands to the
 * shared Builder, and GetBytes returns everything appended so far. Callers set the order, so path
 * building (m, l, c, re) must be followed by a painting operator or n, and q/Q pairs must balance.
 * Numbers are formatted with the invariant culture, so a decimal comma never appears.
 */
using System.Globalization;
using System.Text;
using System.Windows.Media;

namespace PDF.Controls.Packaging
{
    public class PdfContentStreamWriter
    {
        public PdfContentStreamWriter()
        {
        }

        /// <summary>
        /// Encodes the whole buffer as ASCII on every call; nothing is cleared, so a later call
        /// returns the earlier output again plus anything written since.
        /// </summary>
        public byte[] GetBytes()
        {
            return Encoding.ASCII.GetBytes(Builder.ToString());
        }

        #region Helpers

        /// <summary>
        /// Write-only: each assignment appends a w operator. The width uses the default format, so
        /// it keeps full precision rather than the two decimals that the F format gives elsewhere.
        /// </summary>
        public double LineWidth
        {
            set
            {
                Builder.AppendFormat(CultureInfo.InvariantCulture, "{0} w\n", value);
            }
        }

        /// <summary>
        /// Writes the enum's integer value as the J operand.
        /// </summary>
        public LineCap LineCap
        {
            set
            {
                Builder.AppendFormat(CultureInfo.InvariantCulture, "{0} J\n", (int)value);
            }
        }

        /// <summary>
        /// The value is a resource name without its slash, e.g. Gs0 gives "/Gs0 gs". It must exist
        /// under ExtGState in the owning object's resources.
        /// </summary>
        public string GraphicState
        {
            set
            {
                Builder.AppendFormat(CultureInfo.InvariantCulture, "/{0} gs\n", value);
            }
        }

        public void SaveState()
        {
            Builder.AppendLine("q");
        }

        public void RestoreState()
        {
            Builder.AppendLine("Q");
        }

        public void SetFillColor(Color color)
        {
            // Channels are scaled to 0–1 and printed with F, which gives two decimals in the
            // invariant culture: R=255, G=128, B=0 gives "1.00 0.50 0.00 rg".
            Builder.AppendFormat(CultureInfo.InvariantCulture, "{0:F} {1:F} {2:F} rg\n", (double)color.R / 255, (double)color.G / 255, (double)color.B / 255);
        }

        internal void SetStrokeColor(Color color)
        {
            Builder.AppendFormat(CultureInfo.InvariantCulture, "{0:F} {1:F} {2:F} RG\n", (float)color.R / 255, (float)color.G / 255, (float)color.B / 255);
        }

        internal void ChangeMatrix(Transform transform)
        {
            // Emits M11, M12, M21, M22, OffsetX, OffsetY as the PDF a b c d e f. cm multiplies
            // into the current matrix, so successive calls combine rather than replace.
            Builder.AppendFormat(CultureInfo.InvariantCulture, "{0:F} {1:F} {2:F} {3:F} {4:F} {5:F} cm\n", transform.Value.M11, transform.Value.M12, transform.Value.M21, transform.Value.M22, transform.Value.OffsetX, transform.Value.OffsetY);
        }

        internal void AddRect(System.Windows.Rect rect)
        {
            Builder.AppendFormat(CultureInfo.InvariantCulture, "{0:F} {1:F} {2:F} {3:F} re\n", rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Ends the current path without painting it.
        /// </summary>
        internal void SkipPath()
        {
            Builder.AppendLine("n");
        }

        internal void FillPath(bool evenOdd = false)
        {
            if (evenOdd)
            {
                Builder.AppendLine("f*");
            }
            else
            {
                Builder.AppendLine("f");
            }
        }

        internal void StrokePath()
        {
            Builder.AppendLine("S");
        }

        internal void FillAndStrokePath(bool evenOdd = false)
        {
            if (evenOdd)
            {
                Builder.AppendLine("B*");
            }
            else
            {
                Builder.AppendLine("B");
            }
        }

        internal void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            Builder.AppendFormat(CultureInfo.InvariantCulture, "{0:F} {1:F} {2:F} {3:F} {4:F} {5:F} c\n", x1, y1, x2, y2, x3, y3);
        }

        internal void MoveTo(double x, double y)
        {
            Builder.AppendFormat(CultureInfo.InvariantCulture, "{0:F} {1:F} m\n", x, y);
        }

        internal void LineTo(double x, double y)
        {
            Builder.AppendFormat(CultureInfo.InvariantCulture, "{0:F} {1:F} l\n", x, y);
        }

        internal void Do(string name)
        {
            Builder.AppendFormat(CultureInfo.InvariantCulture, "/{0} Do\n", name);
        }

        #endregion

        /// <summary>
        /// Holds every operator written so far; it is never reset.
        /// </summary>
        protected StringBuilder Builder = new StringBuilder();
    }
}
