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
    }
}
