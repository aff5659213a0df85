namespace PDF
{
	/// <summary>
	/// Which form fields a signature locks; Invalid where the field gives none.
	/// </summary>
	public enum FieldsLockAction
	{
		Invalid = -1,
		All,
		Include,
		Exclude
	}
}
