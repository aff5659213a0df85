/*
 * Script-callable bridge whose Notify raises PopupShown and ignores the JSON string it receives.
 */
using OfficeSuite.Cef;

namespace OfficeSuite.Mail.Cef;

public class PopupShownNotification
{
	public event EventHandler<EventArgs> PopupShown;

	[JavascriptMappedMethod("Beware!!! Renaming this method will break javascript binding")]
	public void Notify(string commandStatesJson)
	{
		PopupShown?.Invoke(this, EventArgs.Empty);
	}
}
