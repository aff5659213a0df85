/*
 * Mirrors the native Simple MAPI message, file and recipient descriptors for marshaling. The plain
 * structs keep strings as raw pointers, which the converter decodes later. The W variants let the
 * runtime marshal their LPWStr fields into strings. Field order and types must match the native
 * layout exactly, because the sequential layout and Marshal.SizeOf also set the stride that
 * IteratePtr uses.
 */
using System.Runtime.InteropServices;

namespace GalreRex.Mail.Mapi
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MapiMessage
    {
        /// <summary>
        /// The converter reads this value to choose string decoding: 65001 means UTF-8, and
        /// anything else means ANSI.
        /// </summary>
        public int Reserved;
        public System.IntPtr Subject;
        public System.IntPtr NoteText;
        public System.IntPtr MessageType;
        public System.IntPtr DateReceived;
        public System.IntPtr ConversationID;
        public int Flags;
        public System.IntPtr Originator;
        public int RecipCount;
        /// <summary>
        /// RecipCount and FileCount give the number of contiguous descriptors stored at Recips and
        /// Files.
        /// </summary>
        public System.IntPtr Recips;
        public int FileCount;
        public System.IntPtr Files;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MapiMessageW
    {
        public int Reserved;
        /// <summary>
        /// LPWStr marshaling copies each UTF-16 string when the structure is read, and a null
        /// pointer becomes a null string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Subject;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string NoteText;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string MessageType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string DateReceived;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string ConversationID;
        public int Flags;
        public System.IntPtr Originator;
        public int RecipCount;
        public System.IntPtr Recips;
        public int FileCount;
        public System.IntPtr Files;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MapiFileDesc
    {
        public int Reserved;
        public int Flags;
        public int Position;
        /// <summary>
        /// The converter uses PathName as the full path of each attachment.
        /// </summary>
        public System.IntPtr PathName;
        public System.IntPtr FileName;
        public System.IntPtr FileType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MapiFileDescW
    {
        public int Reserved;
        public int Flags;
        public int Position;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string PathName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string FileName;
        public System.IntPtr FileType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MapiFileTagExt
    {
        private int Reserved;
        private int Tag;
        private System.IntPtr TagPtr;
        private int Encoding;
        private System.IntPtr EncodingPtr;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MapiRecipDesc
    {
        public int Reserved;
        public int RecipClass;
        /// <summary>
        /// Name and Address are decoded with the ANSI or UTF-8 choice made from the message's
        /// Reserved field, not with any setting of their own.
        /// </summary>
        public System.IntPtr Name;
        public System.IntPtr Address;
        public int EIDSize;
        public System.IntPtr EntryID;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MapiRecipDescW
    {
        public int Reserved;
        public int RecipClass;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Address;
        public int EIDSize;
        public System.IntPtr EntryID;
    }
}
