namespace PDF
{
	/// <summary>
	/// An annotation's border style, in the order of the PDF format's S entry.
	/// </summary>
	public enum AnnotationBorderStyle
	{
		Solid,
		Dashed,
		Beveled,
		Inset,
		Underline
	}
}
