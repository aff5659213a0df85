namespace PDF
{
	/// <summary>
	/// The rule that decides which points a filled path covers.
	/// </summary>
	public enum PathFillingRule
	{
		NonzeroWinding
	}
}
