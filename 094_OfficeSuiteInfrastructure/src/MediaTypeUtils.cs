namespace OfficeSuite.Infrastructure
{
	using System;
	using System.Collections.Generic;
	using MimeTypes;

	public static class MediaTypeUtils
	{
		private const string defaultType = "application";
		private const string defaultSubType = "binary";

		public static KeyValuePair<string, string> GetMediaType(string extension)
		{
			// Only a single '/' gives two parts, e.g. "image/png" gives image and png. Any other
			// count falls back to application/binary.
			string[] typeSplit = MimeTypeMap.GetMimeType(extension).Split('/');
			if (typeSplit.Length != 2)
			{
				// Unknown type. Return binary default.
				return new KeyValuePair<string, string>(defaultType, defaultSubType);
			}
			string type = typeSplit[0];
			string subType = typeSplit[1];
			return new KeyValuePair<string, string>(type, subType);
		}

		public static string GetMimeTypeFromExtension(string extension)
		{
			return MimeTypeMap.GetMimeType(extension);
		}
		/// <summary>
		/// Keys are matched case-sensitively with the default string comparer.
		/// </summary>
		static Dictionary<string, string> erroneousMimeExtensionMap = new Dictionary<string, string>
		{
			{ "image/jpg", ".jpg" }
		};
		/// <summary>
		/// Null or empty input returns null without a library call. ArgumentException escapes only
		/// when both the library and the local map miss.
		/// </summary>
		static string GetExtensionFromMimeType(string mimeType)
		{
			string extension = null;
			if (!string.IsNullOrEmpty(mimeType))
			{
				try
				{
					extension = MimeTypeMap.GetExtension(mimeType);
				}
				catch (ArgumentException)
				{
					// Some mime types are not known to the mimemap library in the form
					// they reach us, so they are looked up in a small local map here.
					if (!erroneousMimeExtensionMap.TryGetValue(mimeType, out extension))
					{
						// this form of mimetype is really unknown, so let the exception propagate
						throw;
					}
				}
			}
			return extension;
		}
		/// <summary>
		/// Never throws. Returns true with a null extension for null or empty input, and false on
		/// any lookup error.
		/// </summary>
		public static bool TryGetExtensionFromMimeType(string mimeType, out string extension)
		{
			bool result = false;
			extension = null;
			try
			{
				// We avoid a direct call to MimeTypeMap.GetExtension(mimeType), which can throw if the type is unknown
				extension = GetExtensionFromMimeType(mimeType);
				result = true;
			}
			catch (Exception)
			{
				// if extension remains null, it is because of an exception
			}
			return result;
		}
	}
}
