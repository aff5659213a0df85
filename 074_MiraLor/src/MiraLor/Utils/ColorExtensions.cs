namespace MiraLor.Utils;

/// <summary>
/// WPF's colours in the document engine's form.
/// </summary>
public static class ColorExtensions
{
    public static DocumentLibrary.Color ToLibraryColor(this System.Windows.Media.Color color)
    {
        return new DocumentLibrary.Color(color.R, color.G, color.B, color.A);
    }
}
