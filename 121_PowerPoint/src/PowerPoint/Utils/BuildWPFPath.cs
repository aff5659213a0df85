/*
 * Builds path markup text: each PathBuilder callback appends a command letter, comma-joined
 * coordinate pairs and a trailing space.
 */
using DocumentLibrary;
using System.Globalization;

namespace PowerPoint.Utils
{
	internal class BuildWPFPath : PathBuilder
	{
		/// <summary>
		/// A period decimal separator keeps 1.5 written as "1.5" under any culture, so it never
		/// clashes with the comma between x and y.
		/// </summary>
		static readonly NumberFormatInfo NUMBER_FORMAT = new NumberFormatInfo() { NumberDecimalSeparator = "." };
		static string Pair(float x, float y)
		{
			return x.ToString(NUMBER_FORMAT) + "," + y.ToString(NUMBER_FORMAT);
		}

		/// <summary>
		/// Starts null, and the first append treats it as empty, so MoveToPoint(1, 2) yields "M 1,2
		/// ".
		/// </summary>
		public string PathMarkup { get; private set; }

		public override void MoveToPoint(float x, float y)
		{
			PathMarkup += $"M {Pair(x, y)} ";
		}

		public override void AddLineToPoint(float x, float y)
		{
			PathMarkup += $"L {Pair(x, y)} ";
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

		public override void FillType(DocumentLibraryPath.FillType fillType)
		{
			// NO OP
		}
	}
}
