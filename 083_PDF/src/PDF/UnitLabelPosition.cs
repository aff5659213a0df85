namespace PDF
{
	/// <summary>
	/// Where a measure's unit label stands; the engine's values are cast straight to it.
	/// </summary>
	public enum UnitLabelPosition
	{
	}
}
