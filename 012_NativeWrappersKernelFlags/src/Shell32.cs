using System;
using System.Runtime.InteropServices;
using System.Text;
using NativeWrappers.Shell.Structs;

namespace NativeWrappers
{
    /// <summary>
    /// Functions of the Windows shell library, shell32.dll.
    /// </summary>
    public static class Shell32
    {
        /// <summary>
        /// Reads or writes a folder's desktop.ini settings; flags 1 reads, 2 or 3 write.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetSetFolderCustomSettings(ref LPSHFOLDERCUSTOMSETTINGS pfcs, string pszPath, uint dwReadWrite);

        /// <summary>
        /// The icon of the file, or of the program that opens it; the caller frees it with DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ExtractAssociatedIconW(IntPtr hInst, StringBuilder pszIconPath, ref uint piIcon);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        public static readonly Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");

        public static readonly Type ShellFolderType = typeof(IShellFolder);

        public static readonly Type EnumIDListType = typeof(IEnumIDList);

        /// <summary>
        /// The desktop, the root of the shell's namespace; the caller releases it.
        /// </summary>
        public static IShellFolder GetDesktopFolder()
        {
            Marshal.ThrowExceptionForHR(SHGetDesktopFolder(out IShellFolder desktop));
            return desktop;
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetDesktopFolder(out IShellFolder ppshf);

        /// <summary>
        /// The item ID list of a special folder (a CSIDL value, such as 4 for the printers); the
        /// caller frees it with ILFree.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetFolderLocation(IntPtr hwnd, int csidl, IntPtr hToken, uint dwFlags, out IntPtr ppidl);

        [DllImport("shell32.dll")]
        public static extern IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2);

        [DllImport("shell32.dll")]
        public static extern void ILFree(IntPtr pidl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(IntPtr pidl, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrRetToBufW")]
        public static extern int StrRetToBuf(ref STRRET pstr, IntPtr pidl, StringBuilder pszBuf, uint cchBuf);

        [ComImport]
        [Guid("000214E6-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellFolder
        {
            [PreserveSig]
            int ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, ref uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);

            [PreserveSig]
            int EnumObjects(IntPtr hwnd, ESHCONTF grfFlags, out IntPtr ppenumIDList);

            [PreserveSig]
            int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, ref IntPtr ppv);

            [PreserveSig]
            int BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

            [PreserveSig]
            int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

            [PreserveSig]
            int CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IntPtr ppv);

            [PreserveSig]
            int GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] apidl, ref uint rgfInOut);

            [PreserveSig]
            int GetUIObjectOf(IntPtr hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, out IntPtr ppv);

            [PreserveSig]
            int GetDisplayNameOf(IntPtr pidl, ESHGDN uFlags, ref STRRET pName);

            [PreserveSig]
            int SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, ESHGDN uFlags, out IntPtr ppidlOut);
        }

        [ComImport]
        [Guid("000214F2-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IEnumIDList
        {
            [PreserveSig]
            int Next(uint celt, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] rgelt, ref int pceltFetched);

            [PreserveSig]
            int Skip(uint celt);

            [PreserveSig]
            int Reset();

            [PreserveSig]
            int Clone(out IntPtr ppenum);
        }

        /// <summary>
        /// A display name as the shell hands it back: uType says which member of the union holds it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct STRRET
        {
            public uint uType;
            public STRRETUnion Data;
        }

        [StructLayout(LayoutKind.Explicit, Size = 260)]
        public struct STRRETUnion
        {
            [FieldOffset(0)]
            public IntPtr pOleStr;

            [FieldOffset(0)]
            public uint uOffset;
        }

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

        [Flags]
        public enum SHGFI : uint
        {
            SHGFI_PIDL = 0x8,
            SHGFI_ADDOVERLAYS = 0x20,
            SHGFI_ICON = 0x100,
        }

        [Flags]
        public enum ESHCONTF : uint
        {
            SHCONTF_NONFOLDERS = 0x40,
        }

        [Flags]
        public enum ESHGDN : uint
        {
            SHGDN_NORMAL = 0,
        }
    }
}
