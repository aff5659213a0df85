using System;
using System.IO;
using System.Text;

namespace QuareFen.Utils;

/// <summary>
/// Finds a data block stored just before a marker text near the end of an executable: payload
/// bytes, then an 8-byte size, then the marker.
/// </summary>
public class ExePayloadReader
{
    private const string PayloadMarker = "QuareFenPayload";
    private const int PayloadSizeLength = sizeof(long);  // This is 8
    private const int BufferSize = 8192;

    public bool TryReadPayload(string exeFilePath, out byte[] payload)
    {
        payload = null;

        if (!File.Exists(exeFilePath))
        {
            throw new FileNotFoundException("The specified file does not exist.", exeFilePath);
        }

        using (var exeFile = new FileStream(exeFilePath, FileMode.Open, FileAccess.Read))
        {
            long fileLength = exeFile.Length;
            byte[] markerBytes = Encoding.UTF8.GetBytes(PayloadMarker);
            int markerLength = markerBytes.Length;

            byte[] buffer = new byte[BufferSize];
            long position = fileLength;

            while (position > 0)
            {
                // Adjust position to ensure overlapping buffers, so a marker spanning two blocks is not missed
                if (position != fileLength)
                {
                    position += markerLength;
                }

                // Each window is BufferSize bytes; after the first, stepping back by markerLength
                // less keeps windows overlapping by the marker length.
                position = Math.Max(0, position - BufferSize);
                int bytesToRead = (int)Math.Min(BufferSize, fileLength - position);

                exeFile.Seek(position, SeekOrigin.Begin);
                exeFile.Read(buffer, 0, bytesToRead);

                // Scanning each window from its end finds the marker closest to the end of the
                // file first.
                for (int i = bytesToRead - markerLength; i >= 0; i--)  // Search from the buffer end
                {
                    if (IsMarkerMatch(buffer, markerBytes, i))
                    {
                        long markerPosition = position + i;

                        // Read the payload size
                        long payloadSizePosition = markerPosition - PayloadSizeLength;
                        exeFile.Seek(payloadSizePosition, SeekOrigin.Begin);
                        byte[] payloadSizeBytes = new byte[PayloadSizeLength];
                        exeFile.Read(payloadSizeBytes, 0, PayloadSizeLength);
                        // The size uses BitConverter's machine byte order, so the writer must use
                        // the same order.
                        long payloadSize = BitConverter.ToInt64(payloadSizeBytes, 0);

                        // Read the payload
                        long payloadStartPosition = payloadSizePosition - payloadSize;
                        // A size larger than the bytes before it makes the start negative; the
                        // search then stops at this window without checking earlier ones.
                        if (payloadStartPosition < 0)
                        {
                            break;  // Avoid seeking to a negative position
                        }

                        payload = new byte[payloadSize];
                        exeFile.Seek(payloadStartPosition, SeekOrigin.Begin);
                        // The cast means a payload is read in one call and must fit in an int.
                        exeFile.Read(payload, 0, (int)payloadSize);

                        return true;  // Payload successfully read and identified
                    }
                }

                // The loop will naturally continue to the next section of the file
            }
        }

        // Also returned for empty files and files with no marker.
        return false;  // Payload not found in the file
    }

    private bool IsMarkerMatch(byte[] buffer, byte[] markerBytes, int position)
    {
        for (int j = 0; j < markerBytes.Length; j++)
        {
            if (buffer[position + j] != markerBytes[j])
            {
                return false;  // Mismatch found, abort early
            }
        }

        return true; // Complete marker match
    }
}
