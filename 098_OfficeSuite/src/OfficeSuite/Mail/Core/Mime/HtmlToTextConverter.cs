using System.IO;
using MimeKit.Text;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Mime
{
	public class HtmlToTextConverter : TextConverter, IHtmlToTextConverter
	{
		public HtmlToTextConverter()
		{
		}

		public override TextFormat InputFormat
		{
			get
			{
				return TextFormat.Html;
			}
		}

		public override TextFormat OutputFormat
		{
			get
			{
				return TextFormat.Plain;
			}
		}

		/// <summary>
		/// Gets or sets the footer.
		/// </summary>
		/// <remarks>
		/// If <see cref="FooterFormat"/> is <see cref="TextFormat.Html"/>, then the footer will
		/// be converted using the <see cref="HtmlToTextConverter"/> before being appended to the
		/// end of the output content.
		/// </remarks>
		/// <value>The footer.</value>
		public string Footer { get; set; }

		/// <summary>
		/// Gets or sets the format of the <see cref="Footer"/>.
		/// </summary>
		/// <value>The format of the footer.</value>
		public HeaderFooterFormat FooterFormat { get; set; }

		/// <summary>
		/// Gets or sets the header.
		/// </summary>
		/// <remarks>
		/// If <see cref="HeaderFormat"/> is <see cref="TextFormat.Html"/>, then the header will
		/// be converted using the <see cref="HtmlToTextConverter"/> before being prepended to
		/// the beginning of the output content.
		/// </remarks>
		/// <value>The header.</value>
		public string Header { get; set; }

		/// <summary>
		/// Gets or sets the format of the <see cref="Header"/>.
		/// </summary>
		/// <value>The format of the header.</value>
		public HeaderFooterFormat HeaderFormat { get; set; }

		/// <summary>
		/// Unknown tags are not tracked, so their text follows the enclosing known element.
		/// </summary>
		static void Push(ICollection<HtmlTagId> stack, HtmlTagId id)
		{
			if (id != HtmlTagId.Unknown)
				stack.Add(id);
		}

		/// <summary>
		/// Removes only the most recently opened matching element, so a stray or misnested end tag
		/// leaves the rest open.
		/// </summary>
		static void Pop(IList<HtmlTagId> stack, HtmlTagId id)
		{
			if (id == HtmlTagId.Unknown)
				return;

			for (int i = stack.Count; i > 0; i--)
			{
				if (stack[i - 1] == id)
				{
					stack.RemoveAt(i - 1);
					break;
				}
			}
		}

		public override void Convert(TextReader reader, TextWriter writer)
		{
			if (reader == null)
				throw new ArgumentNullException(nameof(reader));

			if (writer == null)
				throw new ArgumentNullException(nameof(writer));

			if (!string.IsNullOrEmpty(Header))
			{
				if (HeaderFormat == HeaderFooterFormat.Html)
				{
					// The nested converter has no header or footer of its own. It writes only what
					// follows a body tag, so a fragment without one is wrapped in one.
					var converter = new HtmlToTextConverter();

					using (var content = new StringReader(Header.IndexOf("<body", StringComparison.OrdinalIgnoreCase) < 0 ? "<body>" + Header + "</body>" : Header))
						converter.Convert(content, writer);
				}
				else
				{
					writer.Write(Header);
				}
			}

			var tokenizer = new HtmlTokenizer(reader);
			var stack = new List<HtmlTagId>();
			bool inbody = false;

			while (tokenizer.ReadNextToken(out var token))
			{
				if (!inbody)
				{
					// Only a tag whose Id is Body turns this on, start or end tag alike, and it
					// never turns off. Without a body tag, only the header and footer are written.
					inbody = token.Kind == HtmlTokenKind.Tag && ((HtmlTagToken)token) is { Id: HtmlTagId.Body };
				}

				// The body start tag falls through, so Body is pushed and its direct text is kept.
				if (!inbody)
					continue;

				switch (token.Kind)
				{
					case HtmlTokenKind.Data:
						var data = (HtmlDataToken)token;
						// Text with no open known element is dropped. Only the innermost element
						// decides whether text is hidden.
						if (stack.Count > 0)
						{
							switch (stack[stack.Count - 1])
							{
								// Ignored element data
								case HtmlTagId.Head:
								case HtmlTagId.Meta:
								case HtmlTagId.Script:
								case HtmlTagId.Style:
								case HtmlTagId.Title:
									continue;
							}

							writer.Write(data.Data);
						}
						break;
					case HtmlTokenKind.Tag:
						var tag = (HtmlTagToken)token;
						// Void and self-closing elements are never pushed. Of these, only br and p
						// break lines.
						if (tag.IsEmptyElement || tag.Id.IsEmptyElement())
						{
							if (tag.Id == HtmlTagId.Br || tag.Id == HtmlTagId.P)
								writer.WriteLine();
						}
						else if (tag.IsEndTag)
						{
							if (tag.Id == HtmlTagId.P)
								writer.WriteLine();

							Pop(stack, tag.Id);
						}
						else
						{
							if (tag.Id == HtmlTagId.P)
								writer.WriteLine();
							Push(stack, tag.Id);
						}
						break;
				}
			}

			if (!string.IsNullOrEmpty(Footer))
			{
				if (FooterFormat == HeaderFooterFormat.Html)
				{
					var converter = new HtmlToTextConverter();

					using (var content = new StringReader(Footer.IndexOf("<body", StringComparison.OrdinalIgnoreCase) < 0 ? "<body>" + Footer + "</body>" : Footer))
						converter.Convert(content, writer);
				}
				else
				{
					writer.Write(Footer);
				}
			}
		}
	}
}
