using System;
using System.IO;

namespace QuareFen.Logging
{
    public delegate void LogFileCreatedHandler(FileLogger sender, string filePath);

    /// <summary>
    /// Writes lines to a log file. After the line limit it goes on in a new file beside it, named
    /// after the first with ".1", ".2", … added; each file it creates is announced through
    /// <see cref="LogFileCreated"/>.
    /// </summary>
    public class FileLogger : IDisposable
    {
        private readonly object sync = new object();
        private readonly uint maxLinesInFile;
        private string firstFilePath;
        private StreamWriter writer;
        private uint linesInFile;
        private int fileIndex;

        public FileLogger(uint maxLinesInFile)
        {
            this.maxLinesInFile = maxLinesInFile;
        }

        public event LogFileCreatedHandler LogFileCreated;

        public void Open(string filePath)
        {
            lock (sync)
            {
                firstFilePath = filePath;
                fileIndex = 0;
                OpenFile(filePath);
            }
        }

        public void WriteLine(string line)
        {
            lock (sync)
            {
                if (writer == null)
                    return;
                if (maxLinesInFile > 0 && linesInFile >= maxLinesInFile)
                    OpenFile($"{firstFilePath}.{++fileIndex}");
                writer.WriteLine(line);
                linesInFile++;
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                writer?.Dispose();
                writer = null;
            }
        }

        private void OpenFile(string filePath)
        {
            writer?.Dispose();
            bool created = !File.Exists(filePath);
            writer = new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            linesInFile = 0;
            if (created)
                LogFileCreated?.Invoke(this, filePath);
        }
    }
}
