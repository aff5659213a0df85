// Stand-in for the Windows Runtime input stream (Windows.Storage.Streams.IInputStream) and the bridge
// between it and .NET streams (System.IO.WindowsRuntimeStreamExtensions): the suite's calls only. A
// .NET stream handed over as an input stream is read back as that same stream.
using System.IO;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    public interface IInputStream : global::System.IDisposable
    {
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static IInputStream AsInputStream(this Stream stream) => new InputStreamOverStream(stream);

        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream) => ((InputStreamOverStream)windowsRuntimeStream).Stream;

        internal sealed class InputStreamOverStream : IRandomAccessStreamWithContentType
        {
            internal readonly Stream Stream;

            internal InputStreamOverStream(Stream stream)
            {
                Stream = stream;
            }

            public void Dispose() => Stream.Dispose();
        }
    }
}
