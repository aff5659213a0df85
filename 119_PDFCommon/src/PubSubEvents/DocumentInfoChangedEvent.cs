using MiraLor.Controls.FileMenuWindow.Info;
using Prism.Events;

namespace MiraLor.PubSubEvents
{
	/// <summary>
	/// Published when the open document's info dictionary changed, with the document's authors; the file menu's info
	/// and the document properties reload from it.
	/// </summary>
	public class DocumentInfoChangedEvent : PubSubEvent<AuthorsViewModel>
	{
	}
}
