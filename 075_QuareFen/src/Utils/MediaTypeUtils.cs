/*
 * Maps file extensions to MIME types and back, using the MimeTypeMap library. GetMediaType splits
 * a MIME type into its type and subtype. The reverse lookup falls back to a small local table when
 * the library throws ArgumentException. TryGetExtensionFromMimeType wraps that lookup so no
 * exception escapes.
 */
using MimeTypes;
namespace QuareFen.Utils
{
    using System;
    using System.Collections.Generic;

    static public class MediaTypeUtils
    {
        private const string defaultType = "application";
        private const string defaultSubType = "binary";

        /// <summary>
        /// Extensions for MIME types that the library rejects; these are consulted only after the
        /// library throws.
        /// </summary>
        static private Dictionary<string, string> erroneousMimeExtensionMap =
            new Dictionary<string, string>()
        {
            { "image/jpg", ".jpg" }
        };

        static public KeyValuePair<string, string> GetMediaType(string extension)
        {
            var mimeType = MimeTypeMap.GetMimeType(extension);

            var mimeArray = mimeType.Split('/');

            // Anything that does not split into exactly two parts becomes application/binary;
            // "text/plain" yields ("text", "plain").
            if (2 != mimeArray.Length)
                return new KeyValuePair<string, string>(defaultType, defaultSubType);

            var type = mimeArray[0];
            var subtype = mimeArray[1];

            return new KeyValuePair<string, string>(type, subtype);
        }

        static public string GetMimeTypeFromExtension(string extension)
        {
            var mimeType = MimeTypeMap.GetMimeType(extension);
            return mimeType;
        }

        static private string GetExtensionFromMimeType(string mimeType)
        {
            string extension = null;

            // A null or empty MIME type skips the lookup and returns null without throwing.
            if (!string.IsNullOrEmpty(mimeType))
            {
                try
                {
                    extension = MimeTypeMap.GetExtension(mimeType, true);
                }
                catch (ArgumentException)
                {
                    // An unknown type that is also absent from the local table rethrows the
                    // original exception.
                    if (!erroneousMimeExtensionMap.TryGetValue(mimeType, out extension))
                        throw;
                }
            }

            return extension;
        }

        public static bool TryGetExtensionFromMimeType(string mimeType, out string extension)
        {
            bool result = false;
            extension = null;

            try
            {
                extension = GetExtensionFromMimeType(mimeType);
                // True is also returned when the extension is null, as for an empty MIME type. Any
                // exception leaves the result false and the extension null.
                result = true;
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
