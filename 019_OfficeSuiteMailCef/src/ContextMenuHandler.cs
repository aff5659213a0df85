/*
 * Replaces Chromium's built-in context menu with one shown through the injected
 * IBrowserContextMenu. RunContextMenu cancels the native menu and copies the click details into a
 * ContextMenuParams. It then queues the custom menu on the WPF dispatcher. The other three handler
 * methods leave CEF's behavior unchanged.
 */
using CefSharp;

using System.Windows;
using System.Windows.Threading;

namespace OfficeSuite.Mail.Cef;

public class ContextMenuHandler : IContextMenuHandler
{
	private readonly IBrowserContextMenu contextMenu;

	public ContextMenuHandler(IBrowserContextMenu contextMenu)
	{
		this.contextMenu = contextMenu;
	}

	/// <summary>
	/// The menu model is left as CEF built it, since the native menu is never shown.
	/// </summary>
	public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
	{
	}

	public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
	{
		// False means no menu command is handled here.
		return false;
	}

	public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
	{
	}

	public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
	{
		// Cancelling the callback keeps CEF from running its own menu; the IsDisposed check avoids
		// calling into a callback already released.
		if (!callback.IsDisposed)
		{
			callback.Cancel();
		}

		// Values are copied into a plain object, so the queued lambda never reads parameters after
		// this method returns.
		var arguments = new ContextMenuParams
		{
			IsEditable = parameters.IsEditable,
			SelectionText = parameters.SelectionText,
			IsImage = parameters.MediaType == ContextMenuMediaType.Image && parameters.HasImageContents,
			ImageUrl = parameters.SourceUrl,
			MisspelledWord = parameters.MisspelledWord,
			DictionarySuggestions = parameters.DictionarySuggestions,
			EditState = parameters.EditStateFlags,
			LinkAddress = parameters.LinkUrl,
			UnfilteredLinkAddress = parameters.UnfilteredLinkUrl,
			X = parameters.XCoord,
			Y = parameters.YCoord
		};

		// InvokeAsync queues Show on the UI thread and returns without waiting for the menu.
		Application.Current.Dispatcher.InvokeAsync(() => this.contextMenu.Show(arguments));

		// True tells CEF the menu request has been handled.
		return true;
	}
}
