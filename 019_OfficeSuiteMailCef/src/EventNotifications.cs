using OfficeSuite.Cef;
using System;

namespace OfficeSuite.Mail.Cef;

/// <summary>
/// This class if for receiving events from the Javascript side, in this case clicks
/// can't receive just event name.
/// </summary>
public class EventNotifications
{
	/// <summary>
	/// Handlers run on the thread the JavaScript binding uses, which may not be the UI thread.
	/// </summary>
	public event EventHandler<EventArgs> Click;

	public event EventHandler<EventArgs> NeedLanguageDetection;

	/// <summary>
	/// We need to raise a click event.
	/// </summary>
	[JavascriptMappedMethod("Beware!!! Renaming this method will break javascript binding")]
	public void NotifyClick()
	{
		Click?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// We need to raise a NeedLanguageDetection.
	/// </summary>
	[JavascriptMappedMethod("Beware!!! Renaming this method will break javascript binding")]
	public void NotifyNeedLanguageDetection()
	{
		NeedLanguageDetection?.Invoke(this, EventArgs.Empty);
	}
}
