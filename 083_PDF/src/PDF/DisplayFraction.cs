namespace PDF
{
	/// <summary>
	/// How a measure shows fractions; the engine's values are cast straight to it.
	/// </summary>
	public enum DisplayFraction
	{
	}
}
