namespace PDF
{
	/// <summary>
	/// An annotation's flags, bit for bit as the PDF format defines them.
	/// </summary>
	[System.Flags]
	public enum AnnotationFlags
	{
		Invisible = 1 << 0,
		Hidden = 1 << 1,
		Print = 1 << 2,
		NoZoom = 1 << 3,
		NoView = 1 << 5,
		Locked = 1 << 7
	}
}
