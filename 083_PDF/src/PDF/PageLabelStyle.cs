namespace PDF
{
	/// <summary>
	/// The numbering style of a page label range; the engine's values are cast straight to it. Each
	/// member is the style's letter in the PDF's page label dictionary (none for a label that is only
	/// its prefix), as the page labels dialog's LabelFormats has them.
	/// </summary>
	public enum PageLabelStyle
	{
		None = 0,
		Decimal = 'D',
		LowercaseLetter = 'a',
		UppercaseLetter = 'A',
		LowercaseRoman = 'r',
		UppercaseRoman = 'R'
	}
}
