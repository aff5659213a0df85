/*
 * Mirrors the Win32 BITMAPV4HEADER layout and its BI_* compression codes, for interop with native
 * bitmap data.
 */
namespace MiraLor
{
    public enum BitmapCompressionMode : uint
    {
        BI_RGB = 0,
        BI_RLE8 = 1,
        BI_RLE4 = 2,
        BI_BITFIELDS = 3,
        BI_JPEG = 4,
        BI_PNG = 5
    }

    /// <summary>
    /// C# structs default to sequential layout, so fields stay in declaration order. Their sizes
    /// add up to 108 bytes: 40 for the eleven core fields, 16 for the four masks, 4 for CSType, 36
    /// for the nine endpoints and 12 for the three gammas. This matches the BiSize Win32 expects
    /// for a V4 header.
    /// </summary>
    public struct BitmapInfoHeader4
    {
        public int BiSize;
        public int BiWidth;
        public int BiHeight;
        public short BiPlanes;
        public short BiBitCount;
        /// <summary>
        /// The four mask fields below hold the channel bits when this is BI_BITFIELDS.
        /// </summary>
        public BitmapCompressionMode BiCompression;
        public int BiSizeImage;
        public int BiXPelsPerMeter;
        public int BiYPelsPerMeter;
        public int BiClrUsed;
        public int BiClrImportant;
        public uint Bi4RedMask;
        public uint Bi4GreenMask;
        public uint Bi4BlueMask;
        public uint Bi4AlphaMask;
        public uint BI4CSType;
        public int Bi4EndpointsciexyzRedX;
        public int Bi4EndpointsciexyzRedY;
        public int Bi4EndpointsciexyzRedZ;
        public int Bi4EndpointsciexyzGreenX;
        public int Bi4EndpointsciexyzGreenY;
        public int Bi4EndpointsciexyzGreenZ;
        public int Bi4EndpointsciexyzBlueX;
        public int Bi4EndpointsciexyzBlueY;
        public int Bi4EndpointsciexyzBlueZ;
        public uint Bi4GammaRed;
        public uint Bi4GammaGreen;
        public uint Bi4GammaBlue;
    }
}
