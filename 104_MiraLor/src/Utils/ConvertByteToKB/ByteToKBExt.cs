namespace MiraLor
{
    /// <summary>
    /// Byte counts as text in 1024-based units ("1.5 KB", "5 GB"), through the suite's
    /// BytesToString.
    /// </summary>
    public static class ByteToKBExt
    {
        public static string ToKBytesString(this long bytes, int decimals = 1) =>
            SynchronizerApp.Conversations.BytesToString.Convert(bytes, decimals);

        /// <summary>
        /// The count in whole gigabytes (1024-based), e.g. 53687091200 gives "50 GB".
        /// </summary>
        public static string ToGBytesString(this long bytes) => string.Format("{0:n0} GB", bytes / (decimal)(1L << 30));
    }
}
