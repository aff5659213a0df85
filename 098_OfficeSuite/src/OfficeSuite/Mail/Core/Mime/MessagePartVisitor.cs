/*
 * Walks a MailKit body structure and records one metadata entry per part specifier, tagging the
 * part passed to Visit with "HEADER" and the parts reached below it with "MIME". Every visit
 * method checks the list first, so a specifier is recorded once, and the entries are read through
 * MessageParts after visiting.
 */
using MailKit;
using MimeKit;

namespace OfficeSuite.Mail.Core.Mime
{
	public class MessagePartVisitor : BodyPartVisitor
	{
		public override void Visit(BodyPart body)
		{
			// Added before base.Visit dispatches the same part, so the type-specific method then
			// finds its specifier taken and the entry keeps the "HEADER" tag.
			if (!MessagePartExists(body.PartSpecifier))
			{
				messageParts.Add(new MailMessagePartMetadata(body, Header));
			}

			base.Visit(body);
		}

		protected override void VisitBodyPartBasic(BodyPartBasic entity)
		{
			if (!MessagePartExists(entity.PartSpecifier))
			{
				// A null ContentType makes this comparison false, so such parts are skipped, as
				// are message/rfc822 parts.
				if (entity.ContentType?.IsMimeType("message", "rfc822") == false)
				{
					messageParts.Add(new MailMessagePartMetadata(entity, Mime));
				}
			}
		}

		protected override void VisitBodyPartMessage(BodyPartMessage entity)
		{
			if (!MessagePartExists(entity.PartSpecifier))
			{
				messageParts.Add(new MailMessagePartMetadata(entity, Mime));
			}
		}

		protected override void VisitBodyPartMultipart(BodyPartMultipart multipart)
		{
			if (!MessagePartExists(multipart.PartSpecifier))
			{
				messageParts.Add(new MailMessagePartMetadata(multipart, Mime));
			}

			// The base call moves on to the child parts after the container itself is recorded.
			base.VisitBodyPartMultipart(multipart);
		}

		protected override void VisitBodyPartText(BodyPartText entity)
		{
			if (!MessagePartExists(entity.PartSpecifier))
			{
				messageParts.Add(new MailMessagePartMetadata(entity, Mime));
			}
		}

		const string Header = "HEADER";
		const string Mime = "MIME";

		/// <summary>
		/// A linear scan of the list on every check.
		/// </summary>
		bool MessagePartExists(string partName)
		{
			bool partExists = false;
			var part = messageParts.FirstOrDefault(m => m.MessagePart.PartName == partName);
			if (part != null)
				partExists = true;
			return partExists;
		}

		public IEnumerable<MailMessagePartMetadata> MessageParts
		{
			get { return messageParts; }
		}

		readonly List<MailMessagePartMetadata> messageParts = [];
	}
}
