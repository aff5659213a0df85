using System;
using System.IO;
using System.Text;

namespace OfficeSuite.Organizer.Import.Pst.RtfToHtml
{
    /// <summary>
    /// Reads a compressed RTF body (PidTagRtfCompressed, MS-OXRTFCP): a 16-byte header, then either the RTF
    /// as it is ("MELA") or LZ77-style runs over a 4096-byte dictionary ("LZFu").
    /// </summary>
    internal static class CLZF
    {
        const uint Compressed = 0x75465A4C;   // "LZFu"
        const uint Uncompressed = 0x414C454D; // "MELA"
        const int DictionarySize = 4096;

        static readonly byte[] InitialDictionary = Encoding.ASCII.GetBytes(
            "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern \\fscript " +
            "\\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0\\blue0\r\n\\par " +
            "\\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx");

        public static byte[] DecompressRtf(byte[] data)
        {
            if (data == null || data.Length < 16)
            {
                throw new InvalidDataException("Compressed RTF: the header is incomplete.");
            }

            int compressedSize = BitConverter.ToInt32(data, 0);
            int rawSize = BitConverter.ToInt32(data, 4);
            uint compressionType = BitConverter.ToUInt32(data, 8);
            int end = Math.Min(data.Length, compressedSize + 4);

            if (compressionType == Uncompressed)
            {
                byte[] raw = new byte[Math.Max(0, Math.Min(rawSize, data.Length - 16))];
                Array.Copy(data, 16, raw, 0, raw.Length);
                return raw;
            }
            if (compressionType != Compressed)
            {
                throw new InvalidDataException("Compressed RTF: unknown compression type.");
            }

            byte[] dictionary = new byte[DictionarySize];
            Array.Copy(InitialDictionary, dictionary, InitialDictionary.Length);
            int writePosition = InitialDictionary.Length;
            var output = new MemoryStream(rawSize);
            int position = 16;

            while (position < end)
            {
                byte control = data[position++];
                for (int bit = 0; bit < 8 && position < end; bit++)
                {
                    if ((control & (1 << bit)) == 0)
                    {
                        byte literal = data[position++];
                        output.WriteByte(literal);
                        dictionary[writePosition] = literal;
                        writePosition = (writePosition + 1) % DictionarySize;
                        continue;
                    }

                    if (position + 1 >= end)
                    {
                        return output.ToArray();
                    }
                    int reference = (data[position] << 8) | data[position + 1];
                    position += 2;
                    int offset = reference >> 4;
                    int length = (reference & 0xF) + 2;
                    // A reference to the current write position ends the stream.
                    if (offset == writePosition)
                    {
                        return output.ToArray();
                    }
                    for (int i = 0; i < length; i++)
                    {
                        byte value = dictionary[(offset + i) % DictionarySize];
                        output.WriteByte(value);
                        dictionary[writePosition] = value;
                        writePosition = (writePosition + 1) % DictionarySize;
                    }
                }
            }

            return output.ToArray();
        }
    }
}
