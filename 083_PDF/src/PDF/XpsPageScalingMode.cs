namespace PDF
{
	/// <summary>
	/// How an XPS page encoder scales a page.
	/// </summary>
	public enum XpsPageScalingMode
	{
		Custom,
		Fit,
		MaxSize,
		MinSize
	}
}
