using System;
using System.Runtime.InteropServices;

namespace OfficeSuite.Infrastructure
{
	/// <summary>
	/// The shell's file information call that <see cref="IconReader"/> asks for icons.
	/// </summary>
	public class Shell32
	{
		public const uint SHGFI_ICON = 0x000000100;
		public const uint SHGFI_LINKOVERLAY = 0x000008000;
		public const uint SHGFI_SMALLICON = 0x000000001;
		public const uint SHGFI_OPENICON = 0x000000002;
		public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
		public const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		[DllImport("Shell32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
	}
}
