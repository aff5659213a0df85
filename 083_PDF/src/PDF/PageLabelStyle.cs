namespace PDF
{
	/// <summary>
	/// The numbering style of a page label range; the engine's values are cast straight to it.
	/// </summary>
	public enum PageLabelStyle
	{
	}
}
