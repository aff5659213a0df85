/*
 * Holds file streams for a message part's header and body, kept separate.
 */
using System.IO;

namespace OfficeSuite.Mail.Core
{
	public class EncodedMessagePartContentStream
	{
		public FileStream HeaderStream { get; set; }

		public FileStream BodyStream { get; set; }
	}
}
