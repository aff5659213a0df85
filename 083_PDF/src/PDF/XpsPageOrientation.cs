namespace PDF
{
	/// <summary>
	/// The orientation of a page that an XPS page encoder writes.
	/// </summary>
	public enum XpsPageOrientation
	{
		Auto,
		Automatic = Auto,
		Portrait,
		Landscape
	}
}
