namespace OfficeSuite.Organizer.Win32;

/// <summary>
/// The CRC-32C checksum of a buffer, or of its bytes from an offset on (the served Crc32.NET computes it).
/// </summary>
public static class Crc32CAlgorithm
{
    public static uint Compute(byte[] input)
    {
        return Force.Crc32.Crc32CAlgorithm.Compute(input);
    }

    public static uint Compute(byte[] input, long offset)
    {
        return Force.Crc32.Crc32CAlgorithm.Compute(input, (int)offset, input.Length - (int)offset);
    }
}
