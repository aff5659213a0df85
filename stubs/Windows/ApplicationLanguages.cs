// Stand-in for the Windows Runtime's app languages (Windows.Globalization.ApplicationLanguages): an unpackaged process
// has no manifest, so it declares no language.
using System.Collections.Generic;

namespace Windows.Globalization
{
    public static class ApplicationLanguages
    {
        public static IReadOnlyList<string> ManifestLanguages { get; } = new string[0];
    }
}
