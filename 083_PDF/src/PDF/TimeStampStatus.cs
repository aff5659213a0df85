namespace PDF
{
	/// <summary>
	/// The result of checking a time stamp; the engine's values are cast straight to it.
	/// </summary>
	public enum TimeStampStatus
	{
	}
}
