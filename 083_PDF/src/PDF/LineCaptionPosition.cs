namespace PDF
{
	/// <summary>
	/// Where a line annotation's caption stands; the engine's values are cast straight to it.
	/// </summary>
	public enum LineCaptionPosition
	{
	}
}
