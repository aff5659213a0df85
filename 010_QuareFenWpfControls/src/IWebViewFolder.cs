/*
 * Exposes the folder path that a WebView uses for its user data.
 */
namespace QuareFen.Wpf.Controls;

public interface IWebViewFolder
{
	string UserDataFolder { get; }
}
