/*
 * Copy and move permissions for a drop; a drop is possible when either one is allowed.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.TreeView;

public struct DropOptions
{
	public DropOptions(bool canCopy, bool canMove)
	{
		CanCopy = canCopy;
		CanMove = canMove;
	}

	public bool CanCopy { get; }
	public bool CanMove { get; }
	public bool CanDrop => CanCopy || CanMove;
}
