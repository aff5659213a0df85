/*
 * Pairs a stored message part with its header and body streams and owns both: disposing the
 * mapping disposes each stream.
 */
using OfficeSuite.Mail.Storage.Entities;
using System;
using System.IO;

namespace OfficeSuite.Mail.Core
{
   public class MessagePartToStreamMapping : IDisposable
   {
      public MessagePartToStreamMapping(MailMessagePart messagePart, Stream headerStream, Stream bodyStream)
      {
         MessagePart = messagePart;
         HeaderStream = headerStream;
         BodyStream = bodyStream;
      }

      public MailMessagePart MessagePart { get; private set; }
      public Stream HeaderStream { get; private set; }
      public Stream BodyStream { get; private set; }

      /// <summary>
      /// Either stream may be null and is then skipped; the message part itself is not disposed.
      /// </summary>
      public void Dispose()
      {
         HeaderStream?.Dispose();
         BodyStream?.Dispose();
      }
   }
}
