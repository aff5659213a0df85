using System.Net;

namespace OfficeSuite.Protocols.Http;

public static class UrlUtility
{
    /// <summary>
    /// In some cases the Decode-function decodes the text encoded several times, and changes the meaning of the URL.
    /// This function repeats the decoding until the URL stays intact between decodings.
    /// </summary>
    /// <param name="input">The input for Url.Decode</param>
    public static string UrlDecode(this string input)
    {
        // Decodes until a pass changes nothing, e.g. "%2541" becomes "%41", then "A", then stops.
        // This ends because decoding never lengthens the text.
        string decoded = WebUtility.UrlDecode(input);
        for(; decoded != input; input = decoded, decoded = WebUtility.UrlDecode(input)) 
        { }

        return decoded;
    }
}
