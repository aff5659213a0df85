using System;
using System.Linq;
using System.Text;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Graph;

/// <summary>
/// Stateless conversions between a client UID and the hex or binary per-instance GlobalObjectId.
/// Every check here compares the same 16-byte class-ID marker at offset 0.
/// </summary>
public static class GraphCalendarHelper
{
    /// <summary>
    /// Builds a Microsoft Outlook Per-Instance GlobalObjectID from a client-provided component identifier.
    ///
    /// Layout:
    ///   [0..15]  fixed class-ID marker
    ///   [16..35] zeros
    /// For foreign (non-Outlook) UIDs:
    ///   [36..39] length of the wrapped UID component (vCalUid tag + raw UID + trailing NUL), little-endian 32-bit
    ///   [40..51] vCalUid component tag bytes + version specifier (0x01 0x00 0x00 0x00)
    ///   [52..]   raw UID bytes + trailing NUL
    /// </summary>
    public static byte[] ToGlobalObjectId(string componentIdentifier)
    {
        // Null and empty input both give null rather than an empty array, so callers must handle
        // null.
        if (string.IsNullOrEmpty(componentIdentifier))
        {
            return null;
        }

        // A hex string that already carries the marker is returned as is, so converting an
        // existing GlobalObjectId again never wraps it twice.
        if (TryParseGoidHex(componentIdentifier, out byte[] binaryGoid))
        {
            return binaryGoid;
        }

        return WrapForeignUid(componentIdentifier);
    }

    /// <summary>
    /// Tries to interpret a hex-string GlobalObjectId that already uses the Outlook per-instance layout.
    /// Returns false (and leaves bytes null) if the input isn't hex, is shorter than 40 bytes or doesn't
    /// start with the expected class-ID marker - in that case the caller wraps the value as a foreign UID.
    /// </summary>
    private static bool TryParseGoidHex(string hex, out byte[] bytes)
    {
        bytes = null;
        try
        {
            // FromHexString throws FormatException on odd length or non-hex characters.
            // That is treated as "not a GlobalObjectId", not as an error.
            bytes = FromHexString(hex);
        }
        catch (FormatException)
        {
            return false;
        }

        // 40 bytes is the fixed header size. Shorter input cannot hold the length field at 36..39.
        if (bytes.Length < 40 ||
            !bytes.AsSpan(0, ThirdPartyGlobalIdBytes.Length).SequenceEqual(ThirdPartyGlobalIdBytes))
        {
            bytes = null;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Wraps a foreign (non-Outlook) UID in the per-instance layout Microsoft Graph recognises as a
    /// valid GlobalObjectId.
    /// </summary>
    private static byte[] WrapForeignUid(string foreignUid)
    {
        byte[] uidBytes = Encoding.UTF8.GetBytes(foreignUid);
        // The extra 1 is the trailing NUL. For "abc": 12 + 3 + 1 = 16, so the array is 40 + 16 =
        // 56 bytes.
        int subCompLength = VCalUidBytes.Length + uidBytes.Length + 1;
        // A new array is zero-filled, which supplies bytes 16..35 and the trailing NUL without
        // explicit writes.
        byte[] goidBytes = new byte[40 + subCompLength];

        Buffer.BlockCopy(ThirdPartyGlobalIdBytes, 0, goidBytes, 0, ThirdPartyGlobalIdBytes.Length);
        // BitConverter writes in the machine's byte order, so this gives the little-endian length
        // only on little-endian hosts.
        BitConverter.GetBytes(subCompLength).CopyTo(goidBytes, 36);
        Buffer.BlockCopy(VCalUidBytes, 0, goidBytes, 40, VCalUidBytes.Length);
        Buffer.BlockCopy(uidBytes, 0, goidBytes, 40 + VCalUidBytes.Length, uidBytes.Length);
        return goidBytes;
    }

    /// <summary>
    /// Re-stamps the year/month/day bytes of a per-instance GlobalObjectId to match a specific
    /// occurrence's date. Bytes 16-19 carry the occurrence's date (year big-endian at 16/17,
    /// then month and day). All other bytes stay unchanged.
    /// </summary>
    public static string WithInstanceDate(string globalObjectIdHex, DateTime instanceDate)
    {
        if (string.IsNullOrEmpty(globalObjectIdHex))
        {
            return globalObjectIdHex;
        }

        byte[] bytes;
        try
        {
            // Invalid hex, short or unmarked input is returned unchanged rather than rejected.
            bytes = FromHexString(globalObjectIdHex);
        }
        catch (FormatException)
        {
            return globalObjectIdHex;
        }

        if (bytes.Length < 40 ||
            !bytes.AsSpan(0, ThirdPartyGlobalIdBytes.Length).SequenceEqual(ThirdPartyGlobalIdBytes))
        {
            return globalObjectIdHex;
        }

        // The year goes in big-endian, unlike the little-endian length at 36. For 2024 (0x07E8):
        // byte 16 = 0x07, byte 17 = 0xE8.
        ushort year = (ushort)instanceDate.Year;
        bytes[16] = (byte)(year >> 8);
        bytes[17] = (byte)(year & 0xFF);
        bytes[18] = (byte)instanceDate.Month;
        bytes[19] = (byte)instanceDate.Day;

        // The result is uppercase hex even if the input was lowercase, so compare IDs
        // case-insensitively.
        return BitConverter.ToString(bytes).Replace("-", "");
    }

    /// <summary>
    /// If <paramref name="graphICalUId"/> is a wrapped foreign (vCalUid) iCalUId, returns the raw UID
    /// the client originally provided. Otherwise returns the value unchanged.
    /// </summary>
    public static string UnwrapICalUId(string graphICalUId)
    {
        if (string.IsNullOrEmpty(graphICalUId))
        {
            return graphICalUId;
        }

        byte[] bytes;
        try
        {
            bytes = FromHexString(graphICalUId);
        }
        catch (FormatException)
        {
            return graphICalUId;
        }

        // 52 bytes: the 40-byte header plus the 12-byte tag and version. The length field at
        // 36..39 is not read; the UID length comes from the array size.
        int headerEnd = 40 + VCalUidBytes.Length;
        if (bytes.Length < headerEnd ||
            !bytes.AsSpan(0, ThirdPartyGlobalIdBytes.Length).SequenceEqual(ThirdPartyGlobalIdBytes) ||
            !bytes.AsSpan(40, VCalUidBytes.Length).SequenceEqual(VCalUidBytes))
        {
            // Not a wrapped foreign UID - leave as-is
            return graphICalUId;
        }

        int rawUidLength = bytes.Length - headerEnd;
        // Only one trailing NUL is stripped. An ID ending right after the tag yields an empty
        // string.
        if (rawUidLength > 0 && bytes[bytes.Length - 1] == 0)
        {
            rawUidLength--;
        }

        return Encoding.UTF8.GetString(bytes, headerEnd, rawUidLength);
    }

    /// <summary>
    /// The GlobalObjectId is a 40-byte header followed by sub-components.
    /// Foreign UIDs are carried inside a vCalUid sub-component:
    ///     [36..39] subCompLength (LE32, covers tag + UID + trailing NUL)
    ///     [40..47] tag bytes ("vCal-Uid")
    ///     [48..51] version specifier (0x01 0x00 0x00 0x00)
    ///     [52..]   UID bytes + trailing NUL
    /// Bytes [16..19] encode the recurrence instance date (big-endian year, then month and day).
    /// </summary>
    private static readonly byte[] VCalUidBytes =
    [
        0x76, 0x43, 0x61, 0x6C, // "vCal"
        0x2D, 0x55, 0x69, 0x64, // "-Uid"
        0x01, 0x00, 0x00, 0x00
    ];

    /// <summary>
    /// The class-ID marker at the start of every per-instance GlobalObjectId binary.
    /// A valid hex string carrying these bytes can simply be reused as the GlobalObjectId
    /// without any wrapping.
    /// </summary>
    private static readonly byte[] ThirdPartyGlobalIdBytes =
    [
        0x04, 0x00, 0x00, 0x00,
        0x82, 0x00, 0xE0, 0x00,
        0x74, 0xC5, 0xB7, 0x10,
        0x1A, 0x82, 0xE0, 0x08
    ];

    /// <summary>
    /// Hex text to bytes, as .NET 5's Convert.FromHexString: FormatException on odd length or
    /// non-hex characters.
    /// </summary>
    private static byte[] FromHexString(string hex)
    {
        if (hex.Length % 2 != 0 || !hex.All(Uri.IsHexDigit))
        {
            throw new FormatException();
        }

        return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
    }
}
