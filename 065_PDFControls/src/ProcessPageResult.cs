namespace PDF.Controls
{
	/// <summary>
	/// What a MultiPageOperation's ProcessPage did with a page: Break ends the run.
	/// </summary>
	public enum ProcessPageResult
	{
		Processed,
		Skipped,
		Break
	}

	/// <summary>
	/// The options of a text search.
	/// </summary>
	[System.Flags]
	public enum SearchFlags
	{
		None = 0,
		MatchCase = 1,
		MatchWholeWord = 2
	}
}
