// Stand-in for the SharedMemory package's CircularBuffer (the package is not served here): a ring of
// fixed-size nodes in a named memory-mapped file that one process creates and others open to write
// into. The ring's header and its nodes are guarded by a named mutex; a read or a write that finds the
// ring empty or full tries again until its timeout runs out.
using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;

namespace SharedMemory
{
    public class CircularBuffer : IDisposable
    {
        // Node count, node size, index of the oldest node and number of nodes written: four ints.
        private const int HeaderSize = 16;

        private readonly MemoryMappedFile file;
        private readonly MemoryMappedViewAccessor view;
        private readonly Mutex mutex;

        /// <summary>
        /// Creates the ring; throws IOException when a ring of this name exists, and
        /// ArgumentOutOfRangeException for fewer than two nodes or an empty node.
        /// </summary>
        public CircularBuffer(string name, int nodeCount, int nodeBufferSize)
        {
            if (nodeCount < 2)
                throw new ArgumentOutOfRangeException(nameof(nodeCount));
            if (nodeBufferSize <= 0)
                throw new ArgumentOutOfRangeException(nameof(nodeBufferSize));

            file = MemoryMappedFile.CreateNew(name, HeaderSize + (long)nodeCount * nodeBufferSize);
            view = file.CreateViewAccessor();
            mutex = new Mutex(false, name + "_lock");
            view.Write(0, nodeCount);
            view.Write(4, nodeBufferSize);
            NodeCount = nodeCount;
            NodeBufferSize = nodeBufferSize;
        }

        /// <summary>
        /// Opens a ring that another process created; throws FileNotFoundException when there is none.
        /// </summary>
        public CircularBuffer(string name)
        {
            file = MemoryMappedFile.OpenExisting(name);
            view = file.CreateViewAccessor();
            mutex = new Mutex(false, name + "_lock");
            NodeCount = view.ReadInt32(0);
            NodeBufferSize = view.ReadInt32(4);
        }

        public int NodeCount { get; }

        public int NodeBufferSize { get; }

        /// <summary>
        /// Puts the value in the next free node; the bytes written, or 0 when the ring stayed full
        /// for timeout milliseconds.
        /// </summary>
        public int Write<T>(ref T data, int timeout = 1000) where T : struct
        {
            int size = Marshal.SizeOf<T>();
            if (size > NodeBufferSize)
                throw new ArgumentOutOfRangeException(nameof(data));

            T value = data;
            return Retry(timeout, () =>
            {
                int oldest = view.ReadInt32(8);
                int count = view.ReadInt32(12);
                if (count == NodeCount)
                    return 0;

                view.Write(NodeOffset((oldest + count) % NodeCount), ref value);
                view.Write(12, count + 1);
                return size;
            });
        }

        /// <summary>
        /// Takes the oldest value out of the ring; the bytes read, or 0 (and data left default) when
        /// the ring stayed empty for timeout milliseconds.
        /// </summary>
        public int Read<T>(out T data, int timeout = 1000) where T : struct
        {
            T value = default;
            int read = Retry(timeout, () =>
            {
                int oldest = view.ReadInt32(8);
                int count = view.ReadInt32(12);
                if (count == 0)
                    return 0;

                view.Read(NodeOffset(oldest), out value);
                view.Write(8, (oldest + 1) % NodeCount);
                view.Write(12, count - 1);
                return Marshal.SizeOf<T>();
            });
            data = value;
            return read;
        }

        private long NodeOffset(int node) => HeaderSize + (long)node * NodeBufferSize;

        private int Retry(int timeout, Func<int> attempt)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                int done;
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // A process died holding the lock: the ring is still whole, as each attempt
                    // writes the header last.
                }

                try
                {
                    done = attempt();
                }
                finally
                {
                    mutex.ReleaseMutex();
                }

                if (done > 0 || watch.ElapsedMilliseconds >= timeout)
                    return done;

                Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            view.Dispose();
            file.Dispose();
            mutex.Dispose();
        }
    }
}
