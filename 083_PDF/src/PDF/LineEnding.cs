namespace PDF
{
	/// <summary>
	/// A line's ending styles in the order that the PDF format lists them; the engine's values are
	/// cast straight to these.
	/// </summary>
	public enum LineEnding
	{
		LineEndingNone,
		Square,
		Circle,
		Diamond,
		OpenArrow,
		ClosedArrow,
		Butt,
		ROpenArrow,
		RClosedArrow,
		Slash
	}
}
