/*
 * Read-only variant of the blob stream: it reports reading enabled and writing disabled, and its
 * Write override throws NotImplementedException instead of touching the blob.
 */
using System;
namespace OfficeSuite.Organizer.Data
{
    internal sealed class ReadonlyBlobStream : BlobStream
    {
        public ReadonlyBlobStream(IBlob blob) : base(blob)
        {

        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException("Use WriteableBlobStream");
        }
    }
}
