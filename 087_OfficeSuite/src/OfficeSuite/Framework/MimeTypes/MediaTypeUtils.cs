using System;
using System.Collections.Generic;
using MimeTypes;

namespace OfficeSuite.Framework.MimeTypes
{
    /// <summary>
    /// Provides various utilities methods for working with MIME media types.
    /// </summary>
    public static class MediaTypeUtils
    {
		private const string defaultType = "application";
		private const string defaultSubType = "binary";
		
		/// <summary>
		/// Gets the specified extension's media type.
		/// </summary>
		public static KeyValuePair<string, string> GetMediaType(string extension)
		{
			var pairs = MimeTypeMap.GetMimeType(extension).Split('/');
			// Anything but exactly one slash, such as "text" or "a/b/c", falls back to
			// application/binary instead of a partial pair.
			if (pairs.Length != 2)
			{
				return new KeyValuePair<string, string>(defaultType, defaultSubType);
			}
			
			var type = pairs[0];
			var subtype = pairs[1];

			return new KeyValuePair<string, string>(type, subtype);
		}

		/// <summary>
		/// Gets the mime type from the specified extension.
		/// </summary>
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
					// The true argument asks the map to throw ArgumentException for unknown types.
					extension = MimeTypeMap.GetExtension(mimeType, true);
				}
				catch (ArgumentException)
				{
					// When the map rejects a type, only the types listed in
					// erroneousMimeExtensionMap are rescued; any other type rethrows the original
					// exception.
					if (!erroneousMimeExtensionMap.TryGetValue(mimeType, out extension))
					{
						throw;
					}
				}
			}

			return extension;
		}
		
		/// <summary>
		/// Tries to get the extension from the given mime type.
		/// </summary>
		public static bool TryGetExtensionFromMimeType(string mimeType, out string extension)
		{
			var result = false;
			extension = null;

			// Every exception is swallowed, so false means only that no extension could be found.
			// A null or empty type yields true with a null extension.
			try
			{
				extension = GetExtensionFromMimeType(mimeType);
				result = true;
			}
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Maps erroneous mime types to correct extensions.
		/// </summary>
		private static Dictionary<string, string> erroneousMimeExtensionMap = new Dictionary<string, string>()
		{
			{ "image/jpg", ".jpg"}
		};
    }
}
