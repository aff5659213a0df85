/*
 * Groups font and text-layout settings as public mutable fields with no logic; a new instance
 * leaves the string null and the numbers zero.
 */
using System.Windows;

namespace PDF
{
	public class TextParams
	{
		public string BaseFont;

		public FontDescriptorFlags FontFlags;

		public double FontWeight;

		public double FontSize;

		public Rect FontBBox;

		public double AvgCharWidth;

		public double MaxCharWidth;

		public double CharSpacing;

		public double WordSpacing;

		public double HScaling;

		public double TextRise;

		public Rgb Color;

		public Matrix LineMatrix;
	}
}
