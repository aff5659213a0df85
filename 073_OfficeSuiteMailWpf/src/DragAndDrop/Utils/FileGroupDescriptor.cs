using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace OfficeSuite.DragAndDrop.Wpf.Utils
{
    /// <summary>
    /// Writes the shell's FILEGROUPDESCRIPTORW: a count, then one 592-byte FILEDESCRIPTORW a file
    /// (flags, unused clsid/size/point, attributes, three file times, size, 260 UTF-16 name chars).
    /// </summary>
    public static class FileGroupDescriptor
    {
        private const int FD_WRITESTIME = 0x20;
        private const int FD_UNICODE = unchecked((int)0x80000000);
        private const int MaxPath = 260;

        public static MemoryStream Write(IEnumerable<(string Name, DateTime? ChangeTimeUtc)> files)
        {
            var list = files.ToList();
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, Encoding.Unicode);
            writer.Write(list.Count);
            foreach (var (name, changeTimeUtc) in list)
            {
                writer.Write(changeTimeUtc.HasValue ? FD_UNICODE | FD_WRITESTIME : FD_UNICODE);
                writer.Write(new byte[16 + 8 + 8 + 4 + 8 + 8]);
                writer.Write(changeTimeUtc?.ToFileTimeUtc() ?? 0L);
                writer.Write(new byte[8]);
                var chars = new char[MaxPath];
                (name ?? string.Empty).ToCharArray(0, Math.Min((name ?? string.Empty).Length, MaxPath - 1)).CopyTo(chars, 0);
                writer.Write(Encoding.Unicode.GetBytes(chars));
            }

            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
