using GalreRex.Organizer.Common.Enums;
using GalreRex.Organizer.Common.Interfaces;

namespace GalreRex.Organizer.Wpf.Controls.TreeView
{
	public static class FolderTreeViewExtensions
	{
		/// <summary>
		/// A folder is hidden if any of the three flags is set, whatever its subfolders.
		/// </summary>
		public static bool ShouldShowInTreeView(this IFolder folder)
		{
			return 
				!folder.FolderFlags.HasFlag(FolderFlags.MessageRecycleBinFolder) && 
				!folder.FolderFlags.HasFlag(FolderFlags.CalendarRecycleBinFolder) &&
				!folder.FolderFlags.HasFlag(FolderFlags.AutoHideInTreeView);
		}
	}
}
