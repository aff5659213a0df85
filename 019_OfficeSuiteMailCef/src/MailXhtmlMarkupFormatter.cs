using System;
using AngleSharp.Dom;
using AngleSharp.Xhtml;

namespace OfficeSuite.Mail.Cef;

public class MailXhtmlMarkupFormatter : XhtmlMarkupFormatter
{
	public override string OpenTag(IElement element, bool selfClosing)
	{
		// <title> element is not allowed to appear as a void element in XHTML (XML serialisation for HTML) - we explicitly terminate it with </title>
		if (string.Compare(element.TagName, "title", StringComparison.OrdinalIgnoreCase) == 0)
		{
			return base.OpenTag(element, selfClosing).Replace("/>", ">");
		}

		return base.OpenTag(element, selfClosing);
	}

	public override string CloseTag(IElement element, bool selfClosing)
	{
		if (string.Compare(element.TagName, "title", StringComparison.OrdinalIgnoreCase) == 0)
		{
			return "</title>";
		}
		return base.CloseTag(element, selfClosing);
	}
}
