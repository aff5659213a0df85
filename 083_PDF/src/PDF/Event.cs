namespace PDF
{
	/// <summary>
	/// An event that a document posts to the engine's event handlers, over the engine's event.
	/// </summary>
	public partial class Event
	{
		protected unsafe CPdfEvent* m_pEvent;

		internal unsafe CPdfEvent* PdfEvent()
		{
			return m_pEvent;
		}
	}
}
