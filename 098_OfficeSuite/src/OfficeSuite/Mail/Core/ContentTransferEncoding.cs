/*
 * Translates between MIME Content-Transfer-Encoding tokens and MimeKit ContentEncoding values in
 * both directions, using one shared lookup table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MimeKit;

namespace OfficeSuite.Mail.Core
{
	public class ContentTransferEncoding
	{
		private class ContentTransferMap
		{
			public ContentTransferMap(string encodingString, ContentEncoding encoding)
			{
				EncodingString = encodingString;
				Encoding = encoding;
			}

			public ContentEncoding Encoding { get; private set; }
			public string EncodingString { get; private set; }
		}

		/// <summary>
		/// The null entry pairs a missing token with Default, so Default converts back to null.
		/// Tokens are compared exactly and case-sensitively.
		/// </summary>
		private static readonly List<ContentTransferMap> ContentTransferEncodingsMap =
			new List<ContentTransferMap>() 
			{
				new ContentTransferMap(null, ContentEncoding.Default),
				new ContentTransferMap("7bit", ContentEncoding.SevenBit),
				new ContentTransferMap("8bit", ContentEncoding.EightBit),
				new ContentTransferMap("binary", ContentEncoding.Binary),
				new ContentTransferMap("base64", ContentEncoding.Base64),
				new ContentTransferMap("quoted-printable", ContentEncoding.QuotedPrintable),
				new ContentTransferMap("x-uuencode", ContentEncoding.UUEncode),
			};

		public static ContentEncoding FromString(string encodingString)
		{
			// First throws InvalidOperationException for a token missing from the table, for
			// example "Base64" or "BASE64".
			var map = ContentTransferEncodingsMap.First(m => m.EncodingString == encodingString);
			return map.Encoding;
		}

		public static string ToString(ContentEncoding encoding)
		{
			// Each encoding appears once, so "base64" round-trips to Base64 and back.
			var map = ContentTransferEncodingsMap.First(m => m.Encoding == encoding);
			return map.EncodingString;
		}
	}
}
