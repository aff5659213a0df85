namespace PDF
{
	/// <summary>
	/// The numbering style of a page label range; the engine's values are cast straight to it.
	/// Each is the character that a label range's style (its S entry) is written with; None
	/// numbers nothing (the labels are the prefix alone).
	/// </summary>
	public enum PageLabelStyle
	{
		None = 0,
		Decimal = 'D',
		UppercaseRoman = 'R',
		LowercaseRoman = 'r',
		UppercaseLetter = 'A',
		LowercaseLetter = 'a'
	}
}
