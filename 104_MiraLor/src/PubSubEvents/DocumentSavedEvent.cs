using Prism.Events;

namespace MiraLor.PubSubEvents
{
	/// <summary>
	/// Signal without payload that the open document has been saved.
	/// </summary>
	public class DocumentSavedEvent : PubSubEvent
	{
	}
}
