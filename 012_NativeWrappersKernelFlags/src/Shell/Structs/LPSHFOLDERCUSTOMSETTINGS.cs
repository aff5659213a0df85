using System;
using System.Runtime.InteropServices;

namespace NativeWrappers.Shell.Structs
{
    /// <summary>
    /// The shell's SHFOLDERCUSTOMSETTINGS; dwMask says which fields are read or written, and
    /// dwSize is set on construction.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LPSHFOLDERCUSTOMSETTINGS
    {
        public uint dwSize;
        public uint dwMask;
        public IntPtr pvid;
        public string pszWebViewTemplate;
        public uint cchWebViewTemplate;
        public string pszWebViewTemplateVersion;
        public string pszInfoTip;
        public uint cchInfoTip;
        public IntPtr pclsid;
        public uint dwFlags;
        public string pszIconFile;
        public uint cchIconFile;
        public int iIconIndex;
        public string pszLogo;
        public uint cchLogo;

        public LPSHFOLDERCUSTOMSETTINGS()
        {
            this = default;
            dwSize = (uint)Marshal.SizeOf(typeof(LPSHFOLDERCUSTOMSETTINGS));
        }
    }
}
