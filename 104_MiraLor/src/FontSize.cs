/*
 * Holds a font size as a double plus an optional tag object; ToString prints only the number.
 */
using System;

namespace MiraLor
{
	public class FontSize
	{
		public FontSize () {}

		public FontSize (double fs)
		{
			Font_Size = fs;
		}
		
		public double Font_Size { get; set; }
		
		public Object Tag { get; set; }
		
		public override string ToString ()
		{
			return Font_Size.ToString ();
		}
	}
}
