/*
 * Value type holding an offset and a length into content, used for search matches. Both setters
 * pass error code -996 to Error.ThrowIfError when given a negative value.
 */
namespace PDF
{
    /// <summary>
    /// A default instance has offset and length zero without going through the setters.
    /// </summary>
    public struct ContentRange
    {
        private int mOffset;
        private int mLength;

        public int Offset
        {
            get {
                return mOffset;
            }
            set {
                if (value < 0)
                {
                    Error.ThrowIfError(-996);
                }
                mOffset = value;
            }
        }

        public int Length
        {
            get {
                return mLength;
            }
            set {
                if (value < 0)
                {
                    Error.ThrowIfError(-996);
                }
                mLength = value;
            }
        }
    }
}
