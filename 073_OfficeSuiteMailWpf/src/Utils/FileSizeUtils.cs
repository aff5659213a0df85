namespace OfficeSuite.Mail.Wpf.Utils;

public static class FileSizeUtils
{
    private static readonly string[] Suffixes = { "B", "KB", "MB", "GB", "TB" };

    /// <summary>
    /// The size in the largest unit that keeps it at 1 or more, with up to the given number of
    /// decimals: 1536 gives "1.5 KB".
    /// </summary>
    public static string GetHumanReadableFileSize(ulong size, int decimals = 1)
    {
        double length = size;
        var place = 0;

        for (; length >= 1024 && place < Suffixes.Length - 1; place++, length /= 1024)
        {
        }

        return string.Format("{0:0." + new string('#', decimals) + "} {1}", length, Suffixes[place]);
    }
}
