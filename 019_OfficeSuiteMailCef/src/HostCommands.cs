using System.Windows;

using Newtonsoft.Json.Linq;

namespace OfficeSuite.Mail.Cef;

/// <summary>
/// Calling any method in C# will be mapped to the javascript side and can be called as such
///
/// var html = CefSharp.BindObjectAsync("hostCommands");
/// html.executeJsCommand('newParagraph', {text: 'inserted paragraph'});
/// Unlike CrossReferenceObject, mapped javascript objects can't be accessed and are just for usage
/// </summary>
public class HostCommands
{
	/// <summary>
	/// Public methods of this class are exposed to JavaScript through the "hostCommands" binding.
	/// </summary>
	private readonly HtmlEditor htmlEditor;

	public HostCommands(HtmlEditor htmlEditor)
	{
		this.htmlEditor = htmlEditor;
	}

	/// <summary>
	/// JSON shape of a command: a name plus a free-form parameter.
	/// </summary>
	class JsCommand
	{
		public string Name { get; set; }

		public object Parameter { get; set; }
	}

	class OsmMessageId
	{
		public int AccountId { get; set; }

		public ulong MessageId { get; set; }
	}
}
