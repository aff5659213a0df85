namespace OfficeSuite.Mail.Wpf.Utils;

public static class FileSizeUtils
{
    private static readonly string[] Suffixes = { "B", "KB", "MB", "GB", "TB" };

    /// <summary>
    /// The size in the largest unit that keeps it at 1 or more, with one decimal: 1536 gives
    /// "1.5 KB".
    /// </summary>
    public static string GetHumanReadableFileSize(ulong size)
    {
        double length = size;
        var place = 0;

        for (; length >= 1024 && place < Suffixes.Length - 1; place++, length /= 1024)
        {
        }

        return string.Format("{0:0.#} {1}", length, Suffixes[place]);
    }
}
