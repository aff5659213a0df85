/*
 * Wraps one FontScript as bindable major and minor font items for a given script type. The setters
 * raise change notifications through SetProperty. ScriptType is fixed at construction, and
 * CustomizeFontsControl uses it to pick preview languages.
 */
using Prism.Mvvm;

namespace MiraLor.Controls.SideBars.ThemesSideBar;

public class FontScriptViewModel : BindableBase
{
	private FontListItemViewModel majorFont;

	private FontListItemViewModel minorFont;

	public FontListItemViewModel MajorFont
	{
		get
		{
			return this.majorFont;
		}
		set
		{
			this.SetProperty(ref this.majorFont, value, "MajorFont");
		}
	}

	public FontListItemViewModel MinorFont
	{
		get
		{
			return this.minorFont;
		}
		set
		{
			this.SetProperty(ref this.minorFont, value, "MinorFont");
		}
	}

	public FontScriptType ScriptType { get; }

	/// <summary>
	/// For example, EastAsian gives "ScriptEastAsianItem".
	/// </summary>
	public string AutomationId => $"Script{this.ScriptType}Item";

	public FontScriptViewModel(FontScript fontScript, FontScriptType scriptType)
	{
		// Both items are created as regular fonts in the regular collection and tagged with the
		// script type.
		this.MajorFont = new FontListItemViewModel(fontScript.MajorFont, FontListItemViewModel.EFontListItemType.RegularFont, scriptType, FontListItemViewModel.EFontListItemCollection.RegularFonts);
		this.MinorFont = new FontListItemViewModel(fontScript.MinorFont, FontListItemViewModel.EFontListItemType.RegularFont, scriptType, FontListItemViewModel.EFontListItemCollection.RegularFonts);
		this.ScriptType = scriptType;
	}
}
