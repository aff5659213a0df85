using System;

namespace PDF.Controls
{
    public static partial class SystemFontSelector
    {
        /// <summary>
        /// Inverse of GetFaceIndex: face 0 or less gets no fragment, so a plain file path
        /// round-trips unchanged.
        /// </summary>
        public static Uri MakeFontUri(string path, int faceIndex)
        {
            Uri uri = new Uri(path, UriKind.Absolute);
            if (faceIndex <= 0)
                return uri;
            return new Uri(uri.AbsoluteUri + '#' + faceIndex);
        }
    }
}
