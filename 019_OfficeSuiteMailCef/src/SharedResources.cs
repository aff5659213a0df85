/*
 * Static facade that exposes the embedded string resources under descriptive names, for the code
 * that builds the editor and viewer pages. Each property reads through Resources.ResourceManager
 * with Resources.Culture on every access, so nothing is cached here apart from the ResourceManager
 * itself.
 */
namespace OfficeSuite.Mail.Cef;

using Properties;

public static class SharedResources
{
	/// <summary>
	/// Callers use Jquery while the resource key keeps its versioned name jquery_3_2_1_min.
	/// </summary>
	public static string Jquery => Resources.jquery_3_2_1_min;

	public static string Linkify => Resources.linkify_min;

	public static string LinkifyElement => Resources.linkify_element_min;

	public static string LinkifyString => Resources.linkify_string_min;

	public static string LocalStyles => Resources.local_styles;

	public static string Styles => Resources.styles;

	public static string LoadingPage => Resources.loading_page;

	public static string XRegExp => Resources.xregexp_all;

	public static string Mark => Resources.mark_min;

	public static string ApplicationScript => Resources.application;

	public static string HtmlEditorScript => Resources.html_editor;

	public static string HtmlViewScript => Resources.html_view;

	public static string HtmlEditorLibScript => Resources.html_editor_lib_min;

	public static string HtmlEditorLibCss => Resources.html_editor_lib_min_css;

	public static string CodeMirrorPluginScript => Resources.codemirror_min;

	public static string CodeMirrorPluginCss => Resources.codemirror_min_css;

	public static string CodeMirrorXmlPlugin => Resources.codemirror_xml_min;
}
