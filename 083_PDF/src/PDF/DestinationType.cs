namespace PDF
{
	/// <summary>
	/// How a destination shows its page, in the order that the PDF format lists them.
	/// </summary>
	public enum DestinationType
	{
		Destination_XYZ,
		Destination_Fit,
		Destination_FitH
	}
}
