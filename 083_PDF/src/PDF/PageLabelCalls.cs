using System;
using System.Globalization;
using System.Text;

namespace PDF
{
	// The half of the wrapper's Document that the page labels dialog (119's PageLabelsViewModel) calls:
	// the labels of a new range, and the preview of how a range's labels read.

	public partial class Document
	{
		/// <summary>
		/// Gives the first to the last page (zero-based, both included) a new label range that
		/// numbers them from startNumber in the given style after the prefix.
		/// </summary>
		public unsafe void SetPageLabelRange(int firstPage, int lastPage, string prefix, int startNumber, PageLabelStyle style)
		{
			if (firstPage > lastPage || firstPage < 0 || lastPage >= PageCount)
				throw new ArgumentOutOfRangeException();

			fixed (char* text = prefix ?? string.Empty)
			{
				Error.ThrowIfError(Module1.DocumentSetPageLabelRange(m_pDocument, (uint)firstPage, (uint)(lastPage - firstPage + 1), text, startNumber, (int)style));
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The label of the page numbered number in a range of the given prefix and style, by the
		/// PDF's rules: decimal 7; roman vii or VII; letters a to z, then aa to zz, then aaa; no
		/// number at all for None.
		/// </summary>
		public static string GetPageLabel(string prefix, int number, PageLabelStyle style)
		{
			string numeral;
			switch (style)
			{
				case PageLabelStyle.Decimal:
					numeral = number.ToString(CultureInfo.InvariantCulture);
					break;
				case PageLabelStyle.UppercaseRoman:
					numeral = ToRoman(number);
					break;
				case PageLabelStyle.LowercaseRoman:
					numeral = ToRoman(number).ToLowerInvariant();
					break;
				case PageLabelStyle.UppercaseLetter:
					numeral = ToLetters(number);
					break;
				case PageLabelStyle.LowercaseLetter:
					numeral = ToLetters(number).ToLowerInvariant();
					break;
				default:
					numeral = string.Empty;
					break;
			}

			return (prefix ?? string.Empty) + numeral;
		}

		private static string ToLetters(int number)
		{
			if (number < 1)
				return string.Empty;

			return new string((char)('A' + (number - 1) % 26), (number - 1) / 26 + 1);
		}

		private static readonly int[] RomanValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		private static readonly string[] RomanDigits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

		private static string ToRoman(int number)
		{
			var roman = new StringBuilder();
			for (int i = 0; i < RomanValues.Length; i++)
			{
				for (; number >= RomanValues[i]; number -= RomanValues[i])
					roman.Append(RomanDigits[i]);
			}

			return roman.ToString();
		}
	}
}
