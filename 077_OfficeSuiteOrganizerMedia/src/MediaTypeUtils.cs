/*
 * Maps between file extensions and MIME types through MimeTypeMap, splitting a type into its two
 * parts and backing the reverse lookup with a small local table for types the library rejects.
 * TryGetExtensionFromMimeType wraps the throwing lookup so that failures come back as false.
 */
using System;
using System.Collections.Generic;
using MimeTypes;
using QuareFen.Utils;

namespace OfficeSuite.Organizer.Media
{
    public static class MediaTypeUtils
    {
        private const string defaultType = "application";
        private const string defaultSubType = "binary";

        /// <summary>
        /// Fallback extensions, consulted only after MimeTypeMap throws an ArgumentException for a
        /// MIME type.
        /// </summary>
        private static Dictionary<string, string> erroneousMimeExtensionMap = new Dictionary<string, string>
        {
            {"image/jpg", ".jpg"}
        };

        public static KeyValuePair<string, string> GetMediaType(string extension)
        {
            string[] spl = MimeTypeMap.GetMimeType(extension).Split('/');

            // "image/png" splits into two parts; any result without exactly one slash becomes
            // application/binary.
            if (spl.Length != 2)
            {
                return new KeyValuePair<string, string>(defaultType, defaultSubType);
            }

            var type = spl[0];
            var subType = spl[1];
            return new KeyValuePair<string, string>(type, subType);
        }

        public static string GetMimeTypeFromExtension(string extension)
        {
            return MimeTypeMap.GetMimeType(extension);
        }

        private static string GetExtensionFromMimeType(string mimeType)
        {
            string extension = null;

            if (!string.IsNullOrEmpty(mimeType))
            {
                try
                {
                    extension = MimeTypeMap.GetExtension(mimeType, true);
                }
                catch (ArgumentException)
                {
                    // A MIME type not listed in the fallback map rethrows the original
                    // ArgumentException.
                    if (!erroneousMimeExtensionMap.TryGetValue(mimeType, out extension))
                    {
                        throw;
                    }
                }
            }

            return extension;
        }

        /// <summary>
        /// Any exception yields false; a null or empty type yields true with a null extension.
        /// </summary>
        public static bool TryGetExtensionFromMimeType(string mimeType, out string extension)
        {
            bool success = false;
            extension = null;

            try
            {
                extension = GetExtensionFromMimeType(mimeType);
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }
    }
}
