using System;
using System.Text;

namespace PDF
{
	public partial class Document
	{
		/// <summary>
		/// The label of the page numbered number in a range of style with prefix: the prefix, then
		/// the number as the style writes it (1, 2 … ; I, II … ; A … Z, AA … ZZ, AAA …).
		/// </summary>
		public static string GetPageLabel(string prefix, int number, PageLabelStyle style)
		{
			string numeral;
			switch (style)
			{
				case PageLabelStyle.Decimal:
					numeral = number.ToString();
					break;
				case PageLabelStyle.UppercaseRoman:
				case PageLabelStyle.LowercaseRoman:
					numeral = ToRoman(number);
					break;
				case PageLabelStyle.UppercaseLetter:
				case PageLabelStyle.LowercaseLetter:
					numeral = new string((char)('A' + (number - 1) % 26), 1 + (number - 1) / 26);
					break;
				default:
					numeral = string.Empty;
					break;
			}

			if (style == PageLabelStyle.LowercaseRoman || style == PageLabelStyle.LowercaseLetter)
				numeral = numeral.ToLowerInvariant();
			return (prefix ?? string.Empty) + numeral;
		}

		private static string ToRoman(int number)
		{
			int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			string[] digits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
			var roman = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
			{
				for (; number >= values[i]; number -= values[i])
					roman.Append(digits[i]);
			}
			return roman.ToString();
		}

		/// <summary>
		/// Gives the pages from firstPage to lastPage (both included) labels of their own: prefix and
		/// style, the first page numbered startNumber.
		/// </summary>
		public unsafe void SetPageLabelRange(int firstPage, int lastPage, string prefix, int startNumber, PageLabelStyle style)
		{
			if (firstPage > lastPage || firstPage < 0 || lastPage >= PageCount)
				throw new ArgumentOutOfRangeException();

			fixed (char* pPrefix = prefix)
				Error.ThrowIfError(Module1.DocumentSetPageLabelRange(m_pDocument, (uint)firstPage, (uint)(lastPage - firstPage + 1), pPrefix, startNumber, (int)style));
			GC.KeepAlive(this);
		}
	}
}
