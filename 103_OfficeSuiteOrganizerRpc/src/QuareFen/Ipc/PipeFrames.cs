using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Ipc
{
    /// <summary>
    /// The pipe's wire format: each request and reply is one frame, its length as four bytes and
    /// then its body. A request's body is the method name, the number of arguments and each
    /// argument; a reply's body is a success flag, then the result or the error message. A value
    /// is its length and its bytes, with length -1 for null.
    /// </summary>
    internal static class PipeFrames
    {
        public static async Task WriteAsync(Stream stream, byte[] body, CancellationToken cancellationToken)
        {
            var frame = new byte[body.Length + 4];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 4);
            await stream.WriteAsync(frame, 0, frame.Length, cancellationToken).ConfigureAwait(false);
            await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when the other end closed the pipe before a new frame began.
        /// </summary>
        public static async Task<byte[]> ReadAsync(Stream stream, CancellationToken cancellationToken)
        {
            var header = new byte[4];
            if (!await ReadExactlyAsync(stream, header, cancellationToken).ConfigureAwait(false))
            {
                return null;
            }

            var body = new byte[BitConverter.ToInt32(header, 0)];
            if (!await ReadExactlyAsync(stream, body, cancellationToken).ConfigureAwait(false))
            {
                throw new IOException("The pipe was closed in the middle of a message.");
            }

            return body;
        }

        public static void WriteValue(BinaryWriter writer, byte[] value)
        {
            writer.Write(value?.Length ?? -1);
            if (value != null)
            {
                writer.Write(value);
            }
        }

        public static byte[] ReadValue(BinaryReader reader)
        {
            var length = reader.ReadInt32();
            return length < 0 ? null : reader.ReadBytes(length);
        }

        private static async Task<bool> ReadExactlyAsync(Stream stream, byte[] buffer, CancellationToken cancellationToken)
        {
            var offset = 0;
            while (offset < buffer.Length)
            {
                var read = await stream.ReadAsync(buffer, offset, buffer.Length - offset, cancellationToken).ConfigureAwait(false);
                if (read == 0)
                {
                    // A frame that ends before it began is a clean close; one cut short is not.
                    if (offset == 0)
                    {
                        return false;
                    }

                    throw new IOException("The pipe was closed in the middle of a message.");
                }

                offset += read;
            }

            return true;
        }
    }
}
