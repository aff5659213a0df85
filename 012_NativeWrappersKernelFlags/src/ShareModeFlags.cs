/*
 * Share-mode bit flags; nonzero values are distinct bits, so READ | WRITE gives 0x3.
 */
namespace NativeWrappers.Kernel.Flags {
    public static class ShareModeFlags {
        /// <summary>
        /// Zero sets no bits, granting no sharing.
        /// </summary>
        public const uint FILE_SHARE_NONE   = 0x00000000;
        public const uint FILE_SHARE_READ   = 0x00000001;
        public const uint FILE_SHARE_WRITE  = 0x00000002;
        public const uint FILE_SHARE_DELETE = 0x00000004;
    }
}
