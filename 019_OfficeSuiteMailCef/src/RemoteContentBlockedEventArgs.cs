/*
 * Event data naming a blocked request's URL and CEF resource type.
 */
using CefSharp;

namespace OfficeSuite.Mail.Cef;

public class RemoteContentBlockedEventArgs : EventArgs
{
	public string Url { get; set; }

	public ResourceType ResourceType { get; set; }
}
