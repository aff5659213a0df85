using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace OfficeSuite.Mail.Cef.Properties;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
internal class Resources
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	internal Resources()
	{
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal static ResourceManager ResourceManager
	{
		get
		{
			if (resourceMan == null)
			{
				resourceMan = new ResourceManager("OfficeSuite.Mail.Cef.Properties.Resources", typeof(Resources).Assembly);
			}

			return resourceMan;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal static CultureInfo Culture
	{
		get => resourceCulture;
		set => resourceCulture = value;
	}

	internal static string application => ResourceManager.GetString("application", resourceCulture);

	internal static string codemirror_min => ResourceManager.GetString("codemirror_min", resourceCulture);

	internal static string codemirror_min_css => ResourceManager.GetString("codemirror_min_css", resourceCulture);

	internal static string codemirror_xml_min => ResourceManager.GetString("codemirror_xml_min", resourceCulture);

	internal static string html_editor => ResourceManager.GetString("html_editor", resourceCulture);

	internal static string html_editor_lib_min => ResourceManager.GetString("html_editor_lib_min", resourceCulture);

	internal static string html_editor_lib_min_css => ResourceManager.GetString("html_editor_lib_min_css", resourceCulture);

	internal static string html_view => ResourceManager.GetString("html_view", resourceCulture);

	internal static string jquery_3_2_1_min => ResourceManager.GetString("jquery_3_2_1_min", resourceCulture);

	internal static string linkify_element_min => ResourceManager.GetString("linkify_element_min", resourceCulture);

	internal static string linkify_min => ResourceManager.GetString("linkify_min", resourceCulture);

	internal static string linkify_string_min => ResourceManager.GetString("linkify_string_min", resourceCulture);

	internal static string loading_page => ResourceManager.GetString("loading_page", resourceCulture);

	internal static string local_styles => ResourceManager.GetString("local_styles", resourceCulture);

	internal static string mark_min => ResourceManager.GetString("mark_min", resourceCulture);

	internal static string styles => ResourceManager.GetString("styles", resourceCulture);

	internal static string xregexp_all => ResourceManager.GetString("xregexp_all", resourceCulture);
}
