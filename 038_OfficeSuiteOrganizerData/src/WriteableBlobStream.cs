/*
 * Read-write variant of the blob stream; it reports reading and writing enabled and uses the base
 * Read and Write unchanged.
 */
using QuareFen;

namespace OfficeSuite.Organizer.Data
{
    internal sealed class WriteableBlobStream : BlobStream
    {
        public WriteableBlobStream(IBlob blob) : base(blob)
        {
            Guard.ArgumentIsNotNull(blob);
        }

        public override bool CanWrite
        {
            get { return true; }
        }
        public override bool CanRead
        {
            get { return true; }
        }
    }
}
