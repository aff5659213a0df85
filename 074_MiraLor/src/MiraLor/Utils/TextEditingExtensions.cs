using System.Windows.Input;

namespace MiraLor.Utils;

/// <summary>
/// The shape and text editors' helpers: their cursors, loaded from the .cur files shipped in the library (embedded as
/// OfficeSuite.Cursors.NAME, as the PDF windows' are).
/// </summary>
public static class TextEditingExtensions
{
    /// <summary>The named cursor; the system's arrow where the library ships no such file.</summary>
    public static Cursor CreateCursor(string fileName)
    {
        var stream = typeof(TextEditingExtensions).Assembly.GetManifestResourceStream("OfficeSuite.Cursors." + fileName);
        return stream == null ? Cursors.Arrow : new Cursor(stream);
    }
}
