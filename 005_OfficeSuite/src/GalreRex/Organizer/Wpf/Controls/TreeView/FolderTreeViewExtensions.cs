using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
	public static class FolderTreeViewExtensions
	{
		/// <summary>
		/// A folder is hidden if the recycle-bin or hidden flag is set, whatever its subfolders.
		/// </summary>
		public static bool ShouldShowInTreeView(this IFolder folder)
		{
			return 
				!folder.FolderFlags.HasFlag(FolderFlags.Recyclebin) &&
				!folder.FolderFlags.HasFlag(FolderFlags.Hidden);
		}
	}
}
