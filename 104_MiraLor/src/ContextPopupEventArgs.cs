/*
 * Event data for opening a context popup: the cursor point for mouse or stylus opens, or (0,0) for
 * keyboard opens.
 */
namespace MiraLor;

using System.Windows;

public class ContextPopupEventArgs : RoutedEventArgs
{
	public readonly bool OpenByKeyboard;
	private Point _cursor;

	public ContextPopupEventArgs(double x, double y) : base(ContextPopupService.ContextPopupOpeningEvent)
	{
		_cursor.X = x;
		_cursor.Y = y;
	}

	/// <summary>
	/// For keyboard opens, ShowPopup places the menu relative to the element, offset by
	/// PopupPosition.
	/// </summary>
	public ContextPopupEventArgs() : base(ContextPopupService.ContextPopupOpeningEvent)
	{
		_cursor.X = 0;
		_cursor.Y = 0;
		OpenByKeyboard = true;
	}

	public double CursorTop => _cursor.Y;

	public double CursorLeft => _cursor.X;

	public Point PopupPosition
	{
		set => _cursor = value;
		get => _cursor;
	}
}
