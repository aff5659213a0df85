/*
 * Holds an image URI with a width and height; only the constructor sets Height, while derived
 * types may also reassign Uri and Width.
 */
using System;

namespace PDF.Controls.Converters
{
    public class XpsImageInfo
    {
        public Uri Uri { get; protected set; }
        public int Width { get; protected set; }
        public int Height { get; }

        public XpsImageInfo(Uri uri, int width, int height)
        {
            Uri = uri;
            Width = width;
            Height = height;
        }
    }
}
