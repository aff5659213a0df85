using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace OfficeSuite.Infrastructure
{
	public static class IconReader
	{
		/// <summary>
		/// Returns a copy of the shell icon for the name's extension; with SHGFI_USEFILEATTRIBUTES
		/// the file need not exist. Returns null when the shell gives no icon handle.
		/// </summary>
		public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
		{
			/// Reference to info on file
			Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();

			/// Get the System Large Icon behind a file
			uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

			// Flags are combined with +=, which acts as OR only because each flag is a distinct
			// bit added once.
			if (linkOverlay)
			{
				/// A 'link' picture will be added to the icons
				flags += Shell32.SHGFI_LINKOVERLAY;
			}

			/// Small 16x16 icon
			if (IconSize.Small == size)
			{
				flags += Shell32.SHGFI_SMALLICON;
			}
			else /// Large 32x32 icon.
			{
				flags = flags;
			}

			/// Bitfield for indicating attributes (normal file)
			uint fileAttributes = 128;

			/// Call for the specific icon and return a pointer hIcon
			Shell32.SHGetFileInfo(name, fileAttributes, ref shfi, (uint)Marshal.SizeOf(shfi), flags);

			Icon icon = null;

			try
			{
				if ((IntPtr.Zero != shfi.hIcon))
				{
					Icon i = Icon.FromHandle(shfi.hIcon);
					/// Must Clone() so we can call DestroyIcon on hIcon
					icon = (Icon)i.Clone();
				}
			}
			finally
			{
				// Runs whether or not cloning throws, so the shell's handle is released on every
				// path.
				User32.DestroyIcon(shfi.hIcon);
			}
			return icon;
		}

		public static Icon GetFolderIcon(IconSize size, FolderType folderType)
		{
			// No path is passed and the directory attribute is set, so this yields the generic
			// folder icon.
			uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

			if (FolderType.Open == folderType)
			{
				/// Icon of open folder
				flags += Shell32.SHGFI_OPENICON;
			}

			if (IconSize.Small == size)
			{
				flags += Shell32.SHGFI_SMALLICON;
			}
			else
			{
				flags = flags;
			}

			/// Object of struct to hold folder info
			Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
			/// Get icon for a folder.
			Shell32.SHGetFileInfo(null, Shell32.FILE_ATTRIBUTE_DIRECTORY, ref shfi, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shfi), flags);


			Icon.FromHandle(shfi.hIcon);
			// Now clone the icon, so that it can be successfully stored in an ImageList
			Icon icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
			User32.DestroyIcon(shfi.hIcon);    // Cleanup
			return icon;
		}

		/// <summary>
		/// Any value other than Small yields the large icon.
		/// </summary>
		public enum IconSize : int
		{
			Large = 0,
			Small = 1
		}

		/// <summary>
		/// Any value other than Open yields the closed folder icon.
		/// </summary>
		public enum FolderType : int
		{
			Open = 0,
			Closed = 1
		}
	}

	public class User32
	{
		[DllImport("User32.dll")]
		public static extern int DestroyIcon(IntPtr hIcon);
	}
}
